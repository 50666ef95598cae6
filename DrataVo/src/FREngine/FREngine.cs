/*
 * Declares the OCR engine's COM interfaces and one enum for use from .NET. IEngine creates
 * documents and parameter objects, IFRDocument loads, processes and exports pages, and IFRPage and
 * IImageDocument expose each page's image. TypeIdentifier matches these local declarations to the
 * engine's own types by GUID, so the GUIDs must stay as they are.
 */
namespace FREngine
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Members take the values 0, 1, 2 and so on in order, so FEF_PDF is 4; reordering or inserting
    /// entries changes the format Export receives.
    /// </summary>
    [TypeIdentifier("11000000-0000-1056-976E-008048D53AE3", "FREngine.FileExportFormatEnum")]
    public enum FileExportFormatEnum
    {
        FEF_RTF,
        FEF_HTMLVersion10Defaults,
        FEF_HTMLUnicodeDefaults,
        FEF_XLS,
        FEF_PDF,
        FEF_TextVersion10Defaults,
        FEF_TextUnicodeDefaults,
        FEF_XML,
        FEF_DOCX,
        FEF_XLSX,
        FEF_PPTX,
        FEF_ALTO,
        FEF_EPUB,
        FEF_FB2,
        FEF_ODT,
        FEF_XPS
    }

    /// <summary>
    /// DispId values and member order must match the engine's definition, because calls are bound
    /// by them and not by name.
    /// </summary>
    [ComImport, Guid("11001080-0000-1056-976E-008048D53AE3"), TypeIdentifier]
    public interface IFRDocument
    {
        [DispId(2)]
        void Process([In, Optional, MarshalAs(UnmanagedType.Interface)] DocumentProcessingParams DocumentProcessingParams);
        [DispId(10)]
        void Synthesize([In, Optional, MarshalAs(UnmanagedType.Interface)] SynthesisParamsForDocument SynthesisParamsForDocument);
        [DispId(12)]
        void Export([In, MarshalAs(UnmanagedType.BStr)] string ExportFileName, [In] FileExportFormatEnum Format,
            [In, MarshalAs(UnmanagedType.IUnknown)] object ExportParams);
        [DispId(14)]
        void AddImageFile([In, MarshalAs(UnmanagedType.BStr)] string ImageFileName,
            [In, Optional, MarshalAs(UnmanagedType.Interface)] PrepareImageMode PrepareMode,
            [In, Optional, MarshalAs(UnmanagedType.Interface)] IntsCollection PageIndices);
        FRPages Pages
        {
            [DispId(20)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// This property is readable and writable; OptimizePDF reads it and sets Creator and
        /// Producer on the returned object.
        /// </summary>
        DocumentContentInfo DocumentContentInfo
        {
            [DispId(22)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            [DispId(22)]
            [param: In, MarshalAs(UnmanagedType.Interface)]
            set;
        }
        [DispId(27)]
        void Close();
    }

	[ComImport, TypeIdentifier, Guid("11001081-0000-1056-976E-008048D53AE3")]
	public interface IFRPage
	{
		ImageDocument ImageDocument
		{
			[DispId(2)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
		[DispId(12)][return: MarshalAs(UnmanagedType.Interface)]
		TextOrientation DetectOrientation([In, Optional, MarshalAs(UnmanagedType.Interface)] OrientationDetectionParams OrientationParams, [In, Optional, MarshalAs(UnmanagedType.Interface)] ObjectsExtractionParams ExtractionParams, [In, Optional, MarshalAs(UnmanagedType.Interface)] RecognizerParams RecognizerParams);
	}

	[ComImport, Guid("11001023-0000-1056-976E-008048D53AE3"), TypeIdentifier]
	public interface IImageDocument
	{
		Image ColorImage
		{
			[DispId(14)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
		[DispId(21)]
		void Transform([In] RotationTypeEnum Rotation, [In] bool Mirror, [In] bool Invert);
		[DispId(26)]
		void CorrectSkew([In] int CorrectSkewFlags);
		[DispId(33)]
		void RemoveGarbage([In, Optional, MarshalAs(UnmanagedType.Interface)] Region Region, [In] int GarbageSize = -1);
		[DispId(39)]
		void CropImage();
		/// <summary>
		/// OptimizePDF compares this value with IFF_None to decide whether a page has a source
		/// image.
		/// </summary>
		ImageFileFormatEnum SourceImageFileFormat
		{
			[DispId(43)]
			get;
		}
	}

	[ComImport, TypeIdentifier, Guid("11001000-0000-1056-976E-008048D53AE3")]
	public interface IEngine
	{
		[DispId(10)][return: MarshalAs(UnmanagedType.Interface)]
		DocumentProcessingParams CreateDocumentProcessingParams();
		[DispId(22)][return: MarshalAs(UnmanagedType.Interface)]
		PrepareImageMode CreatePrepareImageMode();
		[DispId(37)][return: MarshalAs(UnmanagedType.Interface)]
		PDFExportParams CreatePDFExportParams();
		[DispId(52)][return: MarshalAs(UnmanagedType.Interface)]
		FRDocument CreateFRDocument();
		[DispId(72)][return: MarshalAs(UnmanagedType.Interface)]
		MultipageImageWriter CreateMultipageImageWriter([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In] ImageFileFormatEnum FileFormat);
		[DispId(97)]
		void LoadPredefinedProfile([In, MarshalAs(UnmanagedType.BStr)] string ProfileName);
		/// <summary>
		/// OptimizePDF calls this with a null callback to choose between image-over-text and
		/// image-only export.
		/// </summary>
		[DispId(113)]
		bool IsPdfWithTextualContent([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In, Optional, MarshalAs(UnmanagedType.Interface)] IImagePasswordCallback Callback);
	}
}
