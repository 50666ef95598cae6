/*
 * Declares COM interop types for PDF export settings: an interface whose properties are reached
 * through dispatch IDs, and enums for PDF/A compliance, text export mode, PDF version and page
 * rotation. The TypeIdentifier attributes tie each type to a type-library GUID and name, so the
 * runtime treats it as equivalent to the same type embedded in other assemblies.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using FREngine;

namespace FREngine
{
	[ComImport]
	[Guid("110010D9-0000-1056-976E-008048D53AE3")]
	[TypeIdentifier]
	public interface IPDFExportParams
	{
		PDFExportModeEnum TextExportMode
		{
			[DispId(7)]
			get;
			[DispId(7)]
			[param: In]
			set;
		}

		PDFAComplianceModeEnum PDFAComplianceMode
		{
			[DispId(8)]
			get;
			[DispId(8)]
			[param: In]
			set;
		}

		/// <summary>
		/// Read-only, with only a getter, and the result is marshaled as a COM interface.
		/// </summary>
		PDFExportFeatures PDFFeatures
		{
			[DispId(14)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		PDFPictureCompressionParams PictureCompressionParams
		{
			[DispId(15)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}

	[TypeIdentifier("11000000-0000-1056-976E-008048D53AE3", "FREngine.PDFAComplianceModeEnum")]
	public enum PDFAComplianceModeEnum
	{
		PCM_None = 0,
		PCM_Pdfa_1a = 1,
		PCM_Pdfa_1b = 2,
		PCM_Pdfa_2a = 3,
		PCM_Pdfa_2u = 4,
		PCM_Pdfa_3a = 5,
		PCM_Pdfa_3u = 6
	}

	[TypeIdentifier("11000000-0000-1056-976E-008048D53AE3", "FREngine.PDFExportModeEnum")]
	public enum PDFExportModeEnum
	{
		PEM_TextWithPictures = 0,
		PEM_TextOnImage = 1,
		PEM_ImageOnText = 2,
		PEM_ImageOnly = 3,
		PEM_TextOnly = 4
	}

	[TypeIdentifier("11000000-0000-1056-976E-008048D53AE3", "FREngine.PDFVersionEnum")]
	public enum PDFVersionEnum
	{
		/// <summary>
		/// Auto is 1 and explicit versions start at 3, so the value 2 has no member.
		/// </summary>
		PVN_Auto = 1,
		PVN_Version13 = 3,
		PVN_Version14 = 4,
		PVN_Version15 = 5,
		PVN_Version16 = 6,
		PVN_Version17 = 7
	}

	[TypeIdentifier("11000000-0000-1056-976E-008048D53AE3", "FREngine.RotationTypeEnum")]
	public enum RotationTypeEnum
	{
		/// <summary>
		/// The -1 lies outside the 0 to 3 range of known rotations.
		/// </summary>
		RT_UnknownRotation = -1,
		RT_NoRotation = 0,
		RT_Clockwise = 1,
		RT_Counterclockwise = 2,
		RT_Upsidedown = 3
	}
}
