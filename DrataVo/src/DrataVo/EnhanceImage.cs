/*
 * Holds image-enhancement options for a job and runs the one step this class performs: when
 * metadata deletion is enabled, Execute passes the job file path to UpdateMetaData.DeleteMetadata.
 * The orientation mode and the size value are only stored through their properties here, and the
 * delete-metadata flag set by the constructor is the only option Execute reads. IsSourceFilePDFA
 * scans a file's raw text for pdfaid markers and names the PDF/A part and conformance level it
 * finds. IsFileFormatSupported filters FREngine image format values by their numeric value.
 */
using System;
using System.Windows;
using System.IO;
using FREngine;
using System.Text.RegularExpressions;

namespace DrataVo
{
    public class EnhanceImage
    {
        //variables
        public enum OrientationCorrectionMode
        {
            None,
            Automatic,
            Rotate90CW,
            Rotate90CCW,
            Rotate180UpsideDown,
            MirrorHorizontally
        }
        /// <summary>
        /// Defaults to Automatic until a caller sets _CorrectOrientationMode.
        /// </summary>
        OrientationCorrectionMode _correctOrientationMode = OrientationCorrectionMode.Automatic;
        /// <summary>
        /// Starts at -1 and only changes through the _iGarbageSize property.
        /// </summary>
        int _IGarbageSize = -1;

        /// <summary>
        /// Decides in Execute whether the job file's metadata is deleted; set by the constructor
        /// and by the _bDeleteMetadata property.
        /// </summary>
        bool _BDeleteMetadata;

        //properties
        public OrientationCorrectionMode _CorrectOrientationMode
        {
            get
            {
                return _correctOrientationMode;
            }
            set
            {
                _correctOrientationMode = value;
            }
        }

        public int _iGarbageSize
        {
            get
            {
                return _IGarbageSize;
            }
            set
            {
                _IGarbageSize = value;
            }
        }
        public bool _bDeleteMetadata
        {
            get { return _BDeleteMetadata; }
            set
            {
                _BDeleteMetadata = value;
            }
        }
        //constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bDeleteMetadata">Delete the metadata option</param>
        public EnhanceImage(bool bDeleteMetadata)
        {
            _bDeleteMetadata = bDeleteMetadata;
        }


        /// <summary>
        /// Check the selected format of the image file is supported by ABBY
        /// since all the image format are not supported 
        /// </summary>
        /// <param name="Format">Selected format of the image file</param>
        /// <returns>True if feature is Supported and false if not supported</returns>
        private bool IsFileFormatSupported(ImageFileFormatEnum Format)
        {
            // Rejects any value outside 1 to 43, any value from 37 to 42, and the three named TIFF
            // variants; everything else is accepted. For example 40 falls in the 37 to 42 gap and
            // returns false, while 43 passes every range test and returns true unless it is one of
            // the named values.
            if ((43 < (int)Format || 1 > (int)Format) ||
                (36 < (int)Format && 43 > (int)Format ||
                ImageFileFormatEnum.IFF_TiffBwCcittGroup3Fax == Format || ImageFileFormatEnum.IFF_TiffColorABBYYLossless == Format ||
                ImageFileFormatEnum.IFF_TiffGrayABBYYLossless == Format))
            {
                return false;
            }
            else
                return true;
        }
        //public methods
        public string IsSourceFilePDFA(string sourceFilePath)
        {
            // Returns a label such as "PDF/A-2U" built from the pdfaid part and conformance
            // markers in the file's text. It returns an empty string when no pdfaid text is
            // present, when the part and conformance are not one of the listed pairs, or when
            // reading fails. Markers are matched in element form such as
            // <pdfaid:part>2</pdfaid:part> or attribute form such as pdfaid:part="2", and only
            // where they appear as plain text in the file.
            StreamReader citeFile = null;
            string pdfType = string.Empty;
            int pdfIdMatchCount = 0;
            try
            {
                using (citeFile = new StreamReader(sourceFilePath))
                {
                    // Reads the whole file into memory as text before any search runs.
                    string content = citeFile.ReadToEnd();
                    // None of these patterns contains a regex special character, so each acts as a
                    // plain substring search.
                    Regex reg1 = new Regex("pdfaid");
                    Regex reg2 = new Regex("<pdfaid:part>1</pdfaid:part>");
                    Regex reg3 = new Regex("pdfaid:part=\"1\"");

                    Regex reg4 = new Regex("<pdfaid:part>2</pdfaid:part>");
                    Regex reg5 = new Regex("pdfaid:part=\"2\"");

                    Regex reg6 = new Regex("<pdfaid:part>3</pdfaid:part>");
                    Regex reg7 = new Regex("pdfaid:part=\"3\"");
                    MatchCollection mc1 = reg1.Matches(content);
                    pdfIdMatchCount = mc1.Count;
                    // Part and conformance are only examined when the bare word pdfaid occurs at
                    // least once.
                    if (pdfIdMatchCount > 0)
                    {
                        MatchCollection mc2 = reg2.Matches(content);
                        MatchCollection mc3 = reg3.Matches(content);
                        MatchCollection mc8 = reg4.Matches(content);
                        MatchCollection mc9 = reg5.Matches(content);
                        MatchCollection mc10 = reg6.Matches(content);
                        MatchCollection mc11 = reg7.Matches(content);

                        // Parts are tested in the order 1, 2, 3, so a file carrying markers for
                        // more than one part is labelled with the lowest. Part 1 pairs with
                        // conformance A or B.
                        if (mc2.Count > 0 || mc3.Count > 0)
                        {
                            Regex reg8 = new Regex("<pdfaid:conformance>A</pdfaid:conformance>");
                            Regex reg9 = new Regex("pdfaid:conformance=\"A\"");
                            Regex reg10 = new Regex("<pdfaid:conformance>B</pdfaid:conformance>");
                            Regex reg11 = new Regex("pdfaid:conformance=\"B\"");
                            MatchCollection mc4 = reg8.Matches(content);
                            MatchCollection mc5 = reg9.Matches(content);
                            MatchCollection mc6 = reg10.Matches(content);
                            MatchCollection mc7 = reg11.Matches(content);
                            // A is checked before B, so a file carrying both markers reports
                            // PDF/A-1A; if neither appears, pdfType stays empty.
                            if (mc4.Count > 0 || mc5.Count > 0)
                            {
                                pdfType = "PDF/A-1A" ;
                            }
                            else if (mc6.Count > 0  || mc7.Count > 0)
                            {
                                pdfType = "PDF/A-1B";
                            }
                        }
                        else if (mc8.Count > 0 || mc9.Count > 0)
                        {
                            // Parts 2 and 3 accept conformance A or U; a part 2 or 3 file marked B
                            // fails both tests and yields an empty string.
                            Regex reg8 = new Regex("<pdfaid:conformance>A</pdfaid:conformance>");
                            Regex reg9 = new Regex("pdfaid:conformance=\"A\"");
                            Regex reg10 = new Regex("<pdfaid:conformance>U</pdfaid:conformance>");
                            Regex reg11 = new Regex("pdfaid:conformance=\"U\"");
                            MatchCollection mc4 = reg8.Matches(content);
                            MatchCollection mc5 = reg9.Matches(content);
                            MatchCollection mc6 = reg10.Matches(content);
                            MatchCollection mc7 = reg11.Matches(content);
                            // For example, text containing pdfaid:part="2" and
                            // <pdfaid:conformance>U</pdfaid:conformance> matches reg5 and reg10
                            // and yields "PDF/A-2U".
                            if (mc4.Count > 0 || mc5.Count > 0)
                            {
                                pdfType = "PDF/A-2A";
                            }
                            else if (mc6.Count > 0 || mc7.Count > 0)
                            {
                                pdfType = "PDF/A-2U";
                            }

                        }
                        else if (mc10.Count > 0 || mc11.Count > 0)
                        {
                            // Same A-before-U test as for part 2, producing the PDF/A-3 labels.
                            Regex reg8 = new Regex("<pdfaid:conformance>A</pdfaid:conformance>");
                            Regex reg9 = new Regex("pdfaid:conformance=\"A\"");
                            Regex reg10 = new Regex("<pdfaid:conformance>U</pdfaid:conformance>");
                            Regex reg11 = new Regex("pdfaid:conformance=\"U\"");
                            MatchCollection mc4 = reg8.Matches(content);
                            MatchCollection mc5 = reg9.Matches(content);
                            MatchCollection mc6 = reg10.Matches(content);
                            MatchCollection mc7 = reg11.Matches(content);
                            if (mc4.Count > 0 || mc5.Count > 0)
                            {
                                pdfType = "PDF/A-3A";
                            }
                            else if (mc6.Count > 0 || mc7.Count > 0)
                            {
                                pdfType = "PDF/A-3U";
                            }
                        }
                    }
                }

                if(citeFile != null)
                {
                    citeFile.Dispose();
                }

                if (pdfIdMatchCount > 0)
                {
                    return pdfType;
                }
            }
            catch (System.ArgumentNullException ae)
            {
                // A null path ends up here; it is logged and the empty label is returned.
                LogUtility.Logger.WriteLog(ae.Message, "IsSourceFilePDFA");
            }
            catch (Exception ex)
            {
                // Any other failure, such as a missing file or an empty path, is logged and the
                // method returns the empty string.
                LogUtility.Logger.WriteLog(ex.Message, "IsSourceFilePDFA");
            }


            return pdfType;
        }
        /// <summary>
        /// Execute all the enhanced image methods based on the selection made
        /// </summary>
        /// <param name="strImageFile">Selected image file</param>
        /// <param name="strJobFile">XML file containing the job details</param>
        /// <returns>On successful execution return true else false</returns>
        public bool Execute(string strImageFile, string strJobFile)
        {
            // Returns false at once for an empty image path. Beyond that check, the image path is
            // only used in log messages, while the job file path is what DeleteMetadata receives.
            LogUtility.Logger.WriteLog(String.Format("Start Execution of EnhanceImages for {0}", strImageFile),
                "Execute()- EnhanceImage");
            if (strImageFile.Length == 0)
            {
                return false;
            }

            try
            {
                // With the option off, Execute only logs and returns true without touching either
                // file.
                if (_bDeleteMetadata)
                {
                    UpdateMetaData objMetaData = new UpdateMetaData();
                    if (_bDeleteMetadata)
                        objMetaData.DeleteMetadata(strJobFile);
                }

                LogUtility.Logger.WriteLog(String.Format("Execution of EnhanceImages for {0} got Succeeded", strImageFile),
                    "Execute()- EnhanceImage");
            }
            catch (Exception ex)
            {
                // An exception from DeleteMetadata is logged and turned into a false result rather
                // than rethrown.
                LogUtility.Logger.WriteLog(ex.Message, "Execute()");
                return false;
            }
            return true;
        }
    }
}
