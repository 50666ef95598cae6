/*
 * Copies the whole content of a COM IStream into a new MemoryStream, reading fixed-size chunks
 * until the stream reports zero bytes read.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace NSTProfileUpgrader.PInvoke_Native
{
	public static class IStreamExtensions
	{
		private const int bufferSize = 8192;

		public static MemoryStream ReadFrom(this IStream comStream)
		{
			MemoryStream result = new MemoryStream();
			IntPtr sizeholder = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
			try
			{
				// Seeding the count with the buffer size makes the first loop test pass.
				Marshal.WriteInt32(sizeholder, bufferSize);
				byte[] bytebuffer = new byte[bufferSize];

				// Native int receives the byte count reported by each Read; zero ends the loop.
				while (Marshal.ReadInt32(sizeholder) > 0)
				{
					comStream.Read(bytebuffer, (uint)bytebuffer.Length, sizeholder);
					result.Write(bytebuffer, 0, Marshal.ReadInt32(sizeholder));
				}
			}
			finally
			{
				Marshal.FreeCoTaskMem(sizeholder);
			}
			// Rewound so callers read from the start.
			result.Position = 0;
			return result;
		}
	}
}
