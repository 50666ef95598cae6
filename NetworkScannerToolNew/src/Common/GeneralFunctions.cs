/*
 * Gathers UI and locale helpers: it turns a theme name and a UI role into a brush by parsing a hex
 * color string, maps the current culture name or an integer localization value to an encoding
 * name, shortens text at its middle or end for display, and reads file-system attributes. For
 * integer values it does not list, the integer lookup falls back to the culture-based lookup.
 * Attribute lookup goes in stages: DirectoryInfo first, then a FindFirstFile-based read when that
 * reports zero, then File.Exists when that also reports zero. The trimming and attribute helpers
 * log failures instead of throwing, except TrimTextLengthAtcenter, which has no handler.
 */
namespace NetworkScannerToolNew.Common
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows.Media;
    using NetworkScannerToolNew.PInvoke_Native;

    /// <summary>
    /// Has no fields that change, so callers such as NSTFolderValidation create a new instance
    /// wherever they need one of these helpers.
    /// </summary>
    internal class GeneralFunctions
    {
        #region Constants

        /// <summary>
        /// The fileattribut e_ unknown
        /// </summary>
        private const int FILEATTRIBUTE_UNKNOWN = 0x00000000;

        #endregion

        #region Methods

        /// <summary>
        /// Gets the profile initial.
        /// </summary>
        /// <returns>string</returns>
        public string GetProfileInitial()
        {
            // The same fixed value is returned on every call; nothing is read from the system or
            // from settings.
            string profileInitial = "A";

            return profileInitial;
        }

        /// <summary>
        /// Method for Getting OS Language
        /// </summary>
        /// <returns>string</returns>
        public string GetOsLanguage()
        {
            // CurrentCulture.ToString() gives the culture name of the current thread, such as
            // "en-US"; for the invariant culture that name is empty.
            string osLanguage = CultureInfo.CurrentCulture.ToString();

            // An empty name, as with the invariant culture, is replaced by "en-US" so that
            // GetEncodingName still receives a name it lists.
            if (osLanguage == string.Empty || osLanguage == null)
            {
                osLanguage = "en-US";
            }

            return osLanguage;
        }

        /// <summary>
        /// Gets the theme color from restore point.
        /// </summary>
        /// <param name="ColorValue">Theme color name</param>
        /// <param name="Property">Themed property</param>
        /// <returns>SolidColorBrush</returns>
        public SolidColorBrush GetThemeColorfromRestorePoint(string ColorValue, string Property)
        {
            // Stays null when ColorValue is not one of the nine listed themes or Property is not
            // "Page", "ThumbnailViewBg" or "ButtonLabel", and the caller then receives null.
            // Matching is exact and case-sensitive, so "blue" gives null.
            SolidColorBrush solidColorBrush = null;
            switch (ColorValue)
            {
                // In every theme case Page takes the lightest of the three shades, ButtonLabel the
                // darkest and ThumbnailViewBg the one in between, channel by channel. A new theme
                // added here should keep that order.
                case "AquaBlue":
                    if (Property == "Page")
                    {
                        // For example "#004c61" is parsed by GetSolidBrushColor into red 0, green
                        // 76 and blue 97, at full opacity.
                        solidColorBrush = this.GetSolidBrushColor("#004c61");
                    }
                    else if (Property == "ThumbnailViewBg")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#003a4a");
                    }
                    else if (Property == "ButtonLabel")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#001a20");
                    }

                    break;
                case "Blue":
                    if (Property == "Page")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#2c85ee");
                    }
                    else if (Property == "ThumbnailViewBg")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#01476f");
                    }
                    else if (Property == "ButtonLabel")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#002032");
                    }

                    break;
                case "Green":
                    if (Property == "Page")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#00a31a");
                    }
                    else if (Property == "ThumbnailViewBg")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#007615");
                    }
                    else if (Property == "ButtonLabel")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#003409");
                    }

                    break;
                case "LightGreen":
                    if (Property == "Page")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#6bb61c");
                    }
                    else if (Property == "ThumbnailViewBg")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#3e7900");
                    }
                    else if (Property == "ButtonLabel")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#2c4500");
                    }

                    break;
                case "Orange":
                    if (Property == "Page")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#da542b");
                    }
                    else if (Property == "ThumbnailViewBg")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#ba350c");
                    }
                    else if (Property == "ButtonLabel")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#4f1300");
                    }

                    break;
                case "Purple":
                    if (Property == "Page")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#603cbb");
                    }
                    else if (Property == "ThumbnailViewBg")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#482b8d");
                    }
                    else if (Property == "ButtonLabel")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#1f133f");
                    }

                    break;
                case "Red":
                    if (Property == "Page")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#bc1c49");
                    }
                    else if (Property == "ThumbnailViewBg")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#86092c");
                    }
                    else if (Property == "ButtonLabel")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#36000c");
                    }

                    break;
                case "DarkPink":
                    if (Property == "Page")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#a100a8");
                    }
                    else if (Property == "ThumbnailViewBg")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#59005d");
                    }
                    else if (Property == "ButtonLabel")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#28002a");
                    }

                    break;
                case "RoyalBlue":
                    if (Property == "Page")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#094db5");
                    }
                    else if (Property == "ThumbnailViewBg")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#053175");
                    }
                    else if (Property == "ButtonLabel")
                    {
                        solidColorBrush = this.GetSolidBrushColor("#021635");
                    }

                    break;
            }

            return solidColorBrush;
        }

        /// <summary>
        /// Gets the color of the solid brush.
        /// </summary>
        /// <param name="ColorValueInHexa">Color value in hexa</param>
        /// <returns>ColorValueInHexa</returns>
        public SolidColorBrush GetSolidBrushColor(string ColorValueInHexa)
        {
            // Sets the starting solidcolorbrush value
            byte a = Convert.ToByte("FF", 16);
            // The string must have the form "#RRGGBB": index 0 is skipped, and pairs of hex digits
            // are read at indexes 1, 3 and 5. A shorter string makes Substring throw
            // ArgumentOutOfRangeException, and non-hex digits make Convert.ToByte throw
            // FormatException; this method catches neither.
            byte r = Convert.ToByte(ColorValueInHexa.Substring(1, 2), 16);
            byte g = Convert.ToByte(ColorValueInHexa.Substring(3, 2), 16);
            // With "#2c85ee" this gives r 0x2c = 44, g 0x85 = 133 and b 0xee = 238. Alpha is fixed
            // at 255, and any characters after index 6 are ignored, so the input cannot carry its
            // own opacity.
            byte b = Convert.ToByte(ColorValueInHexa.Substring(5, 2), 16);

            // Create a new SolidColorBrush
            SolidColorBrush brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(a, r, g, b));

            return brush;
        }

        /// <summary>
        /// Method for Getting Code Page from OS Language
        /// </summary>
        /// <returns>string</returns>
        public string GetEncodingName()
        {
            string osCodePage = string.Empty;

            // Switches on the culture name from GetOsLanguage, so the result follows the current
            // thread's culture at the moment of the call.
            switch (this.GetOsLanguage())
            {
                // Matching is exact and case-sensitive, and covers both region-specific names such
                // as "ja-JP" and neutral names such as "ja".
                case "en-US":
                case "ca-ES":
                case "en":
                case "ca":
                    osCodePage = "windows-1252";
                    break;
                case "ja-JP":
                case "ja":
                    osCodePage = "Shift-JIS";
                    break;
                case "es-ES":
                case "fr-FR":
                case "fi-FI":
                case "de-DE":
                case "da-DK":
                case "it-IT":
                case "nl-NL":
                case "nb-NO":
                case "sv-SE":
                case "pt-PT":
                case "da":
                case "fr":
                case "de":
                case "it":
                case "pt":
                case "es":
                case "nl":
                case "sv":
                case "fi":
                case "nb":
                    osCodePage = "windows-1252";
                    break;
                case "tr-TR":
                case "tr":
                    osCodePage = "windows-1254";
                    break;
                case "zh-CN":
                case "zh-HANS":
                case "zh-CHS":
                    osCodePage = "GB2312";
                    break;
                case "zh-TW":
                case "zh-MO":
                case "zh-HK":
                case "zh-HANT":
                case "zh-CHT":
                    osCodePage = "Big5";
                    break;
                case "sk-SK":
                case "pl-PL":
                case "cs-CZ":
                case "hu-HU":
                case "cs":
                case "pl":
                case "hu":
                case "sk":
                    osCodePage = "windows-1250";
                    break;
                case "ru-RU":
                case "ru":
                    osCodePage = "windows-1251";
                    break;
                case "el-GR":
                case "el":
                    osCodePage = "windows-1253";
                    break;
                // Any name not listed, for example "ko-KR" or "pt-BR", gets windows-1252, the same
                // value that the English and Western European cases return.
                default:
                    osCodePage = "windows-1252";
                    break;
            }

            return osCodePage;
        }

        /// <summary>
        /// GetMfpCodePageFromLocalizationValue
        /// </summary>
        /// <param name="iMfpLocalizationValue">MFP Localization Value</param>
        /// <returns>strMfpCodePage</returns>
        public string GetMfpCodePageFromLocalizationValue(
            int iMfpLocalizationValue)
        {
            string strMfpCodePage = string.Empty;

            // Maps an integer localization value to the same encoding names that GetEncodingName
            // uses. The cases are grouped by shared encoding rather than listed in numeric order.
            switch (iMfpLocalizationValue)
            {
                case 1:
                    {
                        strMfpCodePage = "windows-1252"; // English
                        break;
                    }

                case 15:
                    {
                        strMfpCodePage = "Shift-JIS"; // Japanese
                        break;
                    }

                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                case 16:
                    {
                        strMfpCodePage = "windows-1252";
                        break;
                    }

                case 17:
                    {
                        strMfpCodePage = "windows-1254"; //tr
                        break;
                    }

                case 12:
                case 13:
                case 14:
                case 23:
                    {
                        strMfpCodePage = "windows-1250"; //ceskoslovensky, polish, slovakian
                        break;
                    }

                case 20:
                    {
                        strMfpCodePage = "Big5";
                        break;
                    }

                case 21:
                    {
                        strMfpCodePage = "GB2312";
                        break;
                    }

                case 18:
                    {
                        strMfpCodePage = "windows-1251"; //RUSSIAN
                        break;
                    }

                case 19:
                    {
                        strMfpCodePage = "windows-1253"; //Greek
                        break;
                    }

                // A value without a case, such as 0, 2 or 22, falls back to the encoding of the
                // current culture, so the result for those values depends on the machine: under a
                // "ru-RU" culture, 2 yields windows-1251.
                default:
                    {
                        strMfpCodePage = this.GetEncodingName();
                        break;
                    }
            }

            return strMfpCodePage;
        }

        /// <summary>
        /// Trims the text at center.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="TrimLength">Length of the trim.</param>
        /// <returns>Trim Text</returns>
        public string TrimTextLengthAtcenter(string source, int TrimLength)
        {
            // Text no longer than TrimLength comes back unchanged. Longer text keeps TrimLength /
            // 2 characters from each end, joined by four dots: 20 characters with TrimLength 10
            // give 5 + 4 + 5 = 14 characters, so the result can be longer than TrimLength.
            if (source.Length > TrimLength)
            {
                // With an odd TrimLength the integer division loses one character: 7 keeps 3
                // characters from each end. A null source throws NullReferenceException, and
                // nothing here catches it.
                string str1 = source.Substring(0, (TrimLength / 2));
                string str2 = source.Substring((source.Length - (TrimLength / 2)), (TrimLength / 2));
                source = str1 + "...." + str2;
            }

            return source;
        }

        /// <summary>
        /// Trims the text string at center.
        /// </summary>
        /// <param name="NewTrimmedString">New trimmed string</param>
        /// <param name="OriginalString">Original string</param>
        /// <returns>TrimmedText</returns>
        public string TrimTextStringAtCenter(string NewTrimmedString, string OriginalString)
        {
            string strTrimmedText = string.Empty;
            try
            {
                // No length limit applies here: the whole NewTrimmedString is split at its middle
                // and three dots are put between the halves. "abcdef" gives "abc...def", and
                // "abcde" gives "ab...de" because the middle character of an odd length is
                // dropped.
                string str1 = NewTrimmedString.Substring(0, NewTrimmedString.Length / 2);
                string str2 = NewTrimmedString.Substring(NewTrimmedString.Length - (NewTrimmedString.Length / 2), NewTrimmedString.Length / 2);
                strTrimmedText = str1 + "..." + str2;
            }
            catch (Exception ex)
            {
                // Falls back to OriginalString when the split throws, as it does for a null
                // NewTrimmedString. An empty string does not throw and yields "...".
                strTrimmedText = OriginalString;
                LogUtility.Logger.WriteLog(ex.Message, "TrimTextStringAtCenter");
            }

            return strTrimmedText;
        }

        /// <summary>
        /// TrimTextAtEnd
        /// </summary>
        /// <param name="ScannerName">ScannerName</param>
        /// <param name="Length">Length</param>
        /// <returns>Trim Text</returns>
        public string TrimTextAtEnd(string ScannerName, int Length)
        {
            string ScannerNamestr = ScannerName;
            try
            {
                // Keeps the first Length characters and appends three dots, so "ScannerName" with
                // Length 5 gives "Scann...". Text of Length characters or fewer comes back
                // unchanged.
                if (ScannerNamestr.Length > Length)
                {
                    ScannerNamestr = ScannerNamestr.Substring(0, Length) + "...";
                }
            }
            catch (Exception ex)
            {
                // A null ScannerName throws on .Length and is logged; the method then returns
                // null, the value it was given.
                LogUtility.Logger.WriteLog(ex.Message, "TrimTextAtEnd");
            }

            return ScannerNamestr;
        }


        /// <summary>
        /// Gets the file attributes for smb relative and absolute path handled extensively for special characters etc.
        /// </summary>
        /// <param name="fileName">name</param>
        /// <returns>atrributes</returns>
        public async Task<FileAttributes> GetFileAttributesCommon(string fileName)
        {
            // Starts at zero so that a failure anywhere below returns zero, which
            // ValidateMonitoringFolder reads as having no Directory flag.
            FileAttributes fAttrib = FILEATTRIBUTE_UNKNOWN;
            try
            {
                DirectoryInfo di = new DirectoryInfo(fileName);
                fAttrib = di.Attributes;
                if (fAttrib == FILEATTRIBUTE_UNKNOWN)
                {
                    // Only a zero result reaches this fallback; any other value from DirectoryInfo
                    // is returned as it is.
                    fAttrib = await this.GetShellInfo_Attributes(fileName);
                }
            }
            catch (Exception ex)
            {
                // Any exception from building the DirectoryInfo or reading its attributes is
                // logged and leaves the result at zero, which is then returned.
                LogUtility.Logger.WriteLog(ex.Message, "GetFileAttributesCommon()");
            }

            return fAttrib;
        }


        /// <summary>
        /// Gets the shell information attributes.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>FileAttributes</returns>
        public async Task<FileAttributes> GetShellInfo_Attributes(string fileName)
        {
            // Normal is returned only if GetAttributes throws; otherwise its result, zero
            // included, is passed through unchanged.
            FileAttributes fAttrib = FileAttributes.Normal;

            try
            {
                fAttrib = this.GetAttributes(fileName);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetShellInfo_Attributes()");
            }

            return fAttrib;
        }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>FileAttributes</returns>
        private FileAttributes GetAttributes(string fileName)
        {
            FileAttributes fAttrib = FILEATTRIBUTE_UNKNOWN;

            try
            {
                var wfd = new WIN32_FIND_DATA();

                // The attribute word comes from the WIN32_FIND_DATA that FindFirstFile fills for
                // the first entry matching fileName. The search handle is released right after
                // with FindClose.
                IntPtr handle = NativeMethods.FindFirstFile(fileName, out wfd);

                fAttrib = (FileAttributes)wfd.dwFileAttributes;

                NativeMethods.FindClose(handle);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetAttributes()");
            }

            // When the search yields zero attributes but File.Exists still finds a file, the path
            // is logged and reported as Normal, so callers get a non-zero value. Directories get
            // no such fallback, because File.Exists returns false for them.
            if ((fAttrib == FILEATTRIBUTE_UNKNOWN) && (File.Exists(fileName)))
            {
                LogUtility.Logger.WriteLog(fileName, "GetAttributes()");

                fAttrib = FileAttributes.Normal;
            }

            // The final attribute value is logged before it is returned.
            LogUtility.Logger.WriteLog(fAttrib.ToString(), "GetAttributes()");

            return fAttrib;
        }

        #endregion
    }
}
