/*
 * Stands in for the rest of the OCR engine's interop types (the vendor's interop assembly is not
 * here): the members OptimizePDF and the declarations beside this file use. The engine DLL itself
 * is Windows-only and loaded by EngineLoader.
 */
namespace FREngine
{
    /// <summary>
    /// The members have explicit values, so reordering them leaves their numbers unchanged.
    /// </summary>
    public enum ImageFileFormatEnum
    {
        IFF_None = 0,
        IFF_TiffBwCcittGroup3Fax = 7,
        IFF_TiffColorABBYYLossless = 22,
        IFF_TiffGrayABBYYLossless = 23
    }

    /// <summary>
    /// Each of these only inherits its I-prefixed interface and adds nothing, so either name can be
    /// used for the same object.
    /// </summary>
    public interface FRDocument : IFRDocument { }
    public interface FRPage : IFRPage { }
    public interface ImageDocument : IImageDocument { }
    public interface PDFExportParams : IPDFExportParams { }

    /// <summary>
    /// Count and Item are the only members, so pages are reached by index.
    /// </summary>
    public interface FRPages
    {
        int Count { get; }
        FRPage Item(int Index);
    }

    /// <summary>
    /// MetaDataWritingParams has only a getter, so its flags are changed on the returned object
    /// rather than by assigning a new one.
    /// </summary>
    public interface PDFExportFeatures
    {
        PDFVersionEnum PDFVersion { get; set; }
        MetaDataWritingParams MetaDataWritingParams { get; }
        bool EnableLinearization { get; set; }
    }

    public interface MetaDataWritingParams
    {
        bool WriteCreator { get; set; }
        bool WriteProducer { get; set; }
    }

    public interface DocumentContentInfo
    {
        string Creator { get; set; }
        string Producer { get; set; }
    }

    /// <summary>
    /// Every member is a settable flag, so a mode is configured by assigning these one at a time.
    /// </summary>
    public interface PrepareImageMode
    {
        bool CorrectSkew { get; set; }
        bool EnhanceLocalContrast { get; set; }
        bool InvertImage { get; set; }
        bool MirrorImage { get; set; }
        bool OverwriteResolution { get; set; }
        bool UseFastBinarization { get; set; }
        bool DiscardColorImage { get; set; }
    }

    /// <summary>
    /// These declare no members, so code can only hold or pass them along; calling anything on them
    /// does not compile.
    /// </summary>
    public interface PDFPictureCompressionParams { }
    public interface DocumentProcessingParams { }
    public interface SynthesisParamsForDocument { }
    public interface IntsCollection { }
    public interface TextOrientation { }
    public interface OrientationDetectionParams { }
    public interface ObjectsExtractionParams { }
    public interface RecognizerParams { }
    public interface Image { }
    public interface Region { }
    public interface MultipageImageWriter { }
    public interface IImagePasswordCallback { }
}
