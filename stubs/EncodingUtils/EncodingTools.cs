// Stands in for EncodingUtils.EncodingTools (code page detection through MLang); the detection is
// done by the UTF.Unknown package.
using System.Text;
using UtfUnknown;

namespace EncodingUtils
{
    public static class EncodingTools
    {
        public static Encoding DetectInputCodepage(byte[] input)
        {
            DetectionDetail detected = CharsetDetector.DetectFromBytes(input).Detected;
            return detected?.Encoding ?? Encoding.Default;
        }
    }
}
