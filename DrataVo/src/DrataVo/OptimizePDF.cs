/*
 * Rewrites a PDF in place as a linearized PDF through the OCR engine and keeps any PDF/A level
 * found in its metadata. SaveAsLinearizedPDF loads the file's pages into an engine document and
 * returns false if any page reports no source image format. Otherwise it processes the pages,
 * takes the PDF/A mode from IsSourceFilePDFA and the text mode from whether the PDF already has
 * text, exports to the temp folder and copies the result over the original. The engine is created
 * lazily through the engine property and released by Dispose after the export, so each call loads
 * it again.
 */
namespace DrataVo
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using FREngine;
    using NetworkScannerToolNew;

    /// <summary>
    /// PDF最適化クラス
    /// </summary>
    public class OptimizePDF
    {
        #region エンジン

        /// <summary>
        /// Holds the loaded engine; it is null until the engine is first needed and again after
        /// Dispose.
        /// </summary>
        EngineLoader engineLoader;  // OCRエンジンラッパー

        // OCRエンジン
        private IEngine engine
        {
            get
            {
                // Every read of the property loads the engine on demand, so callers need not call
                // LoadEngine first.
                if (this.engineLoader == null) { this.LoadEngine(); }
                return this.engineLoader.Engine;
            }
        }

        /// <summary>
        /// エンジンを解放
        /// </summary>
        public void Dispose()
        {
            if (this.engineLoader != null)
            {
                // Nulling the loader after releasing it makes the next engine access build a new
                // one instead of using a released one; calling Dispose twice does nothing the
                // second time.
                this.engineLoader.Dispose();
                this.engineLoader = null;
            }
        }

        /// <summary>
        /// エンジン初期化
        /// </summary>
        public void LoadEngine()
        {
            // Does nothing when a loader already exists, so repeated calls keep a single engine.
            if (this.engineLoader == null)
            {
                this.engineLoader = new EngineLoader();
            }
        }

        #endregion

        #region 退避

        public string strPDFAType;

        /// <summary>
        /// ページ構成はすべてイメージかどうか
        /// </summary>
        /// <param name="frDocument"></param>
        /// <returns></returns>
        private bool CheckDocumentPages(IFRDocument frDocument)
        {
            try
            {
                // Returns false at the first page whose SourceImageFileFormat is IFF_None, and
                // true when every page has a format.
                for (int intIndexPage = 0; intIndexPage < frDocument.Pages.Count; intIndexPage++)
                {
                    IFRPage frPage = frDocument.Pages.Item(intIndexPage);
                    IImageDocument imageDocument = frPage.ImageDocument;
                    if (imageDocument.SourceImageFileFormat == ImageFileFormatEnum.IFF_None)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "CheckDocumentPages()");
            }
            return true;
        }

        /// <summary>
        /// 入力ファイルがPDF/Aへの変換版かどうかを調べる
        /// </summary>
        /// <param name="sourceFilePath"></param>
        /// <returns></returns>
        public string IsSourceFilePDFA(string sourceFilePath)
        {
            StreamReader sr = null;
            // This local shadows the field of the same name, so the method never changes the
            // field.
            string strPDFAType = string.Empty;
            try
            {
                int i = 0;

                using (sr = new StreamReader(sourceFilePath))
                {
                    // The whole file is read as text so the XMP metadata, where pdfaid entries sit
                    // as plain strings, can be searched; a large PDF is held in memory in full.
                    String line = sr.ReadToEnd();

                    Regex regex = new Regex("pdfaid");
                    Regex regex2 = new Regex("<pdfaid:part>1</pdfaid:part>");
                    Regex regex3 = new Regex("pdfaid:part=\"1\"");

                    Regex regex4 = new Regex("<pdfaid:part>2</pdfaid:part>");
                    Regex regex5 = new Regex("pdfaid:part=\"2\"");

                    Regex regex6 = new Regex("<pdfaid:part>3</pdfaid:part>");
                    Regex regex7 = new Regex("pdfaid:part=\"3\"");

                    MatchCollection mc = regex.Matches(line);
                    i = mc.Count;
                    // Without any "pdfaid" text the file is treated as not PDF/A, and the empty
                    // string is returned.
                    if (i > 0)
                    {
                        // Parts are tested in the order 1, 2, 3, and both XMP forms are accepted,
                        // the element <pdfaid:part>1</pdfaid:part> and the attribute
                        // pdfaid:part="1". For example, a file containing pdfaid:part="1" and
                        // pdfaid:conformance="B" yields "PDF/A-1B".
                        if (regex2.Matches(line).Count > 0 || regex3.Matches(line).Count > 0)
                        {
                            Regex regex8 = new Regex("<pdfaid:conformance>A</pdfaid:conformance>");
                            Regex regex9 = new Regex("pdfaid:conformance=\"A\"");
                            Regex regex10 = new Regex("<pdfaid:conformance>B</pdfaid:conformance>");
                            Regex regex11 = new Regex("pdfaid:conformance=\"B\"");
                            // Conformance A is checked before the other letter, so metadata with
                            // both gives the A level; a part with no recognised conformance leaves
                            // the result empty.
                            if (regex8.Matches(line).Count > 0 || regex9.Matches(line).Count > 0)
                            {
                                strPDFAType = "PDF/A-1A";
                            }
                            else if (regex10.Matches(line).Count > 0 || regex11.Matches(line).Count > 0)
                            {
                                strPDFAType = "PDF/A-1B";
                            }
                        }
                        else if (regex4.Matches(line).Count > 0 || regex5.Matches(line).Count > 0)
                        {
                            Regex regex12 = new Regex("<pdfaid:conformance>A</pdfaid:conformance>");
                            Regex regex13 = new Regex("pdfaid:conformance=\"A\"");
                            Regex regex14 = new Regex("<pdfaid:conformance>U</pdfaid:conformance>");
                            Regex regex15 = new Regex("pdfaid:conformance=\"U\"");
                            if (regex12.Matches(line).Count > 0 || regex13.Matches(line).Count > 0)
                            {
                                strPDFAType = "PDF/A-2A";
                            }
                            else if (regex14.Matches(line).Count > 0 || regex15.Matches(line).Count > 0)
                            {
                                strPDFAType = "PDF/A-2U";
                            }
                        }
                        else if (regex6.Matches(line).Count > 0 || regex7.Matches(line).Count > 0)
                        {
                            Regex regex16 = new Regex("<pdfaid:conformance>A</pdfaid:conformance>");
                            Regex regex17 = new Regex("pdfaid:conformance=\"A\"");
                            Regex regex18 = new Regex("<pdfaid:conformance>U</pdfaid:conformance>");
                            Regex regex19 = new Regex("pdfaid:conformance=\"U\"");
                            if (regex16.Matches(line).Count > 0 || regex17.Matches(line).Count > 0)
                            {
                                strPDFAType = "PDF/A-3A";
                            }
                            else if (regex18.Matches(line).Count > 0 || regex19.Matches(line).Count > 0)
                            {
                                strPDFAType = "PDF/A-3U";
                            }
                        }
                    }
                }

                if (sr != null) { sr.Dispose(); }

                if (i > 0) { return strPDFAType; }
            }
            catch (ArgumentNullException ane)
            {
                // A file that cannot be opened or read is logged and treated as not PDF/A.
                LogUtility.Logger.WriteLog(ane.Message, "IsSourceFilePDFA");
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "IsSourceFilePDFA");
            }
            return strPDFAType;
        }

        /// <summary>
        /// FRECオリジナルのPDFをすべてLinearized化する。
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        public bool SaveAsLinearizedPDF(string strFileName)
        {
            // Check Argument
            if (0 >= strFileName.Length) return false;

            // Save As Lineralized PDF
            string extension = Path.GetExtension(strFileName);
            // A null name throws at the length check above. Files without a .pdf extension, in any
            // letter case, are left untouched and still return true.
            if (extension.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                // Prepare For FRDocument
                if (this.engine == null) { this.LoadEngine(); }
                IFRDocument frDocument = this.engine.CreateFRDocument();
                try
                {
                    // Prepare For DocumentContentInfo
                    this.engine.LoadPredefinedProfile("DocumentConversion_Accuracy");

                    // These values reach the output file because the export params below turn on
                    // WriteCreator and WriteProducer.
                    frDocument.DocumentContentInfo.Creator = "Contoso BS-A-PDF Version 2.0";
                    frDocument.DocumentContentInfo.Producer = "Contoso BS-A-PDF Version 2.0";

                    // AddImageFile
                    PrepareImageMode prepareImageMode = this.engine.CreatePrepareImageMode();
                    // Every image correction is turned off, so page images go into the output as they
                    // are: no deskew, contrast change, inversion, mirroring, resolution override or
                    // colour loss.
                    prepareImageMode.CorrectSkew = false;
                    prepareImageMode.EnhanceLocalContrast = false;
                    prepareImageMode.InvertImage = false;
                    prepareImageMode.MirrorImage = false;
                    prepareImageMode.OverwriteResolution = false;
                    prepareImageMode.UseFastBinarization = false;
                    prepareImageMode.DiscardColorImage = false;

                    // The source PDF is loaded as page images into the engine document, after the
                    // predefined profile has been applied.
                    frDocument.AddImageFile(strFileName, prepareImageMode, null);
                    prepareImageMode = null;

                    int intCountDocumentPages = frDocument.Pages.Count;

                    // This returns false before any processing when a page has no source image format,
                    // so the original file is not changed.
                    for (int intIndexPage = 0; intIndexPage < frDocument.Pages.Count; intIndexPage++)
                    {
                        IFRPage frPage = frDocument.Pages.Item(intIndexPage);
                        IImageDocument imageDocument = frPage.ImageDocument;
                        if (imageDocument.SourceImageFileFormat == ImageFileFormatEnum.IFF_None)
                        {
                            return false;
                        }
                    }

                    // Process
                    frDocument.Process(null);

                    // Prepare For PDFExportParams
                    string strSavedFilePath = Path.Combine(Path.GetTempPath(), Path.GetFileName(strFileName));//フルパスからファイル名を取得し、テンポラリに保存する
                    PDFExportParams pdfExportParams = this.engine.CreatePDFExportParams();

                    // デフォルトのモードでカラー画像保持高画質PDFなので、特に変更の必要はない
                    // 入力されたファイルがPDF/Aだった場合はその方式で保存する
                    string strPdfaType = IsSourceFilePDFA(strFileName);
                    // The PDF/A mode follows the source metadata; for example, "PDF/A-1B" maps to
                    // PCM_Pdfa_1b. A source without PDF/A metadata is exported with PCM_None.
                    if (!string.IsNullOrEmpty(strPdfaType))
                    {
                        switch (strPdfaType)
                        {
                            case "PDF/A-1A":
                                pdfExportParams.PDFAComplianceMode = PDFAComplianceModeEnum.PCM_Pdfa_1a;
                                break;
                            case "PDF/A-1B":
                                pdfExportParams.PDFAComplianceMode = PDFAComplianceModeEnum.PCM_Pdfa_1b;
                                break;
                            case "PDF/A-2A":
                                pdfExportParams.PDFAComplianceMode = PDFAComplianceModeEnum.PCM_Pdfa_2a;
                                break;
                            case "PDF/A-2U":
                                pdfExportParams.PDFAComplianceMode = PDFAComplianceModeEnum.PCM_Pdfa_2u;
                                break;
                            case "PDF/A-3A":
                                pdfExportParams.PDFAComplianceMode = PDFAComplianceModeEnum.PCM_Pdfa_3a;
                                break;
                            case "PDF/A-3U":
                                pdfExportParams.PDFAComplianceMode = PDFAComplianceModeEnum.PCM_Pdfa_3u;
                                break;
                            default: break;
                        }

                    }
                    else
                    {
                        pdfExportParams.PDFAComplianceMode = PDFAComplianceModeEnum.PCM_None;
                    }

                    // A PDF that already has a text layer is exported as image over text, so its text
                    // is kept under the page image; an image-only source stays image-only.
                    bool bTC = engine.IsPdfWithTextualContent(strFileName, null);
                    if (bTC)
                    {
                        pdfExportParams.TextExportMode = PDFExportModeEnum.PEM_ImageOnText;
                    }
                    else
                    {
                        pdfExportParams.TextExportMode = PDFExportModeEnum.PEM_ImageOnly;
                    }

                    // Linearization lets a viewer show the first pages before the whole file has
                    // downloaded; the output is written as PDF version 1.4.
                    pdfExportParams.PDFFeatures.PDFVersion = PDFVersionEnum.PVN_Version14;
                    pdfExportParams.PDFFeatures.MetaDataWritingParams.WriteCreator = true;
                    pdfExportParams.PDFFeatures.MetaDataWritingParams.WriteProducer = true;
                    pdfExportParams.PDFFeatures.EnableLinearization = true;

                    // Save PDF
                    frDocument.Export(strSavedFilePath, FileExportFormatEnum.FEF_PDF, pdfExportParams);
                    pdfExportParams = null;

                    // The document is closed and dropped before the engine is released below.
                    if (frDocument != null)
                    {
                        frDocument.Close();
                        frDocument = null;
                    }

                    //Linearized化が終わったならEngineを解放しておく
                    Dispose();

                    // ファイルを上書きし、テンポラリは削除する
                    File.Copy(strSavedFilePath, strFileName, true);
                    // Exporting to the temp folder first leaves the original intact until the export
                    // succeeds, because an export error throws before the copy. The copy then
                    // overwrites the input path, and the temp file is removed.
                    File.Delete(strSavedFilePath);
                }
                finally
                {
                    if (frDocument != null)
                    {
                        frDocument.Close();
                        frDocument = null;
                    }
                    Dispose();
                }
            }

            // This is also reached for non-PDF input, so true means nothing failed, not that a
            // file was rewritten.
            return true;
        }
        #endregion
    }
}
