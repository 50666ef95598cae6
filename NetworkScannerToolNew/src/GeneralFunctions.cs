/*
 * Holds stateless helpers for display and text handling. GetThemeColorfromRestorePoint maps a
 * theme name and a UI part to a fixed hex colour and passes it to GetSolidBrushColor, which parses
 * it into an opaque brush. GetEncodingName picks a Windows encoding name from the current culture
 * name through GetOsLanguage. GetMfpCodePageFromLocalizationValue maps the device's numeric
 * localization value to an encoding name and falls back to GetEncodingName for unknown values. The
 * three trim helpers shorten labels either in the middle or at the end. Only the last two catch
 * their own exceptions.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Media;


namespace NetworkScannerToolNew
{
    /// <summary>
    /// Has no fields, so any instance can be used for any call and in any order.
    /// </summary>
    class GeneralFunctions
    {

        /// <summary>
        /// This constructor is used to set filename, path and extension
        /// </summary>
        public GeneralFunctions()
        {
        }

        /// <summary>
        /// This function is used to get profile initial
        /// </summary>
        /// <returns></returns>
        /// 

        public string GetProfileInitial()
        {
            // Always returns the same single letter. Nothing is read from a profile.
            string ProfileInitial = "A";
            return ProfileInitial;
        }
        /// <summary>
        /// THis function is used to get OSLanguage
        /// </summary>
        /// <returns></returns>
        public string GetOsLanguage()
        {
            // CurrentCulture.ToString gives the culture name, such as "en-US" or "ja-JP", and that
            // exact string drives the switch in GetEncodingName.
            string OSLanguage = CultureInfo.CurrentCulture.ToString();
            // The invariant culture has an empty name. It is treated as "en-US", which then maps
            // to windows-1252.
            if (OSLanguage == "" || OSLanguage == null)
            {
                OSLanguage = "en-US";
            }
            return OSLanguage;

        }
        /// <summary>
        /// This function is used to get theme color from resotre point
        /// </summary>
        /// <param name="ColorValue"></param>
        /// <param name="Property"></param>
        /// <returns></returns>
        public SolidColorBrush GetThemeColorfromRestorePoint(string ColorValue, string Property)
        {
            SolidColorBrush themeColor = null;
            // Returns null when either the theme name or the property is not one of the listed
            // literals, so callers must handle a null brush. For example, ("Blue", "Page") gives
            // #2c85ee, but ("Blue", "Border") gives null.
            switch (ColorValue)
            {
                case "AquaBlue":
                    // Only one of these separate property checks can match, so using if rather
                    // than else-if does not change the result.
                    if (Property == "Page")
                    {
                        themeColor = this.GetSolidBrushColor("#004c61");
                    }
                    if (Property == "ThumbnailViewBg")
                    {
                        themeColor = this.GetSolidBrushColor("#003a4a");
                    }
                    if (Property == "ButtonLabel")
                    {
                        themeColor = this.GetSolidBrushColor("#001a20");
                    }
                    break;
                case "Blue":
                    if (Property == "Page")
                    {
                        themeColor = this.GetSolidBrushColor("#2c85ee");
                    }
                    if (Property == "ThumbnailViewBg")
                    {
                        themeColor = this.GetSolidBrushColor("#01476f");
                    }
                    if (Property == "ButtonLabel")
                    {
                        themeColor = this.GetSolidBrushColor("#002032");
                    }
                    break;
                case "Green":
                    if (Property == "Page")
                    {
                        themeColor = this.GetSolidBrushColor("#00a31a");
                    }
                    if (Property == "ThumbnailViewBg")
                    {
                        themeColor = this.GetSolidBrushColor("#007615");
                    }
                    if (Property == "ButtonLabel")
                    {
                        themeColor = this.GetSolidBrushColor("#003409");
                    }
                    break;
                case "LightGreen":
                    if (Property == "Page")
                    {
                        themeColor = this.GetSolidBrushColor("#6bb61c");
                    }
                    if (Property == "ThumbnailViewBg")
                    {
                        themeColor = this.GetSolidBrushColor("#3e7900");
                    }
                    if (Property == "ButtonLabel")
                    {
                        themeColor = this.GetSolidBrushColor("#2c4500");
                    }
                    break;
                case "Orange":
                    if (Property == "Page")
                    {
                        themeColor = this.GetSolidBrushColor("#da542b");
                    }
                    if (Property == "ThumbnailViewBg")
                    {
                        themeColor = this.GetSolidBrushColor("#ba350c");
                    }
                    if (Property == "ButtonLabel")
                    {
                        themeColor = this.GetSolidBrushColor("#4f1300");
                    }
                    break;
                case "Purple":
                    if (Property == "Page")
                    {
                        themeColor = this.GetSolidBrushColor("#603cbb");
                    }
                    if (Property == "ThumbnailViewBg")
                    {
                        themeColor = this.GetSolidBrushColor("#482b8d");
                    }
                    if (Property == "ButtonLabel")
                    {
                        themeColor = this.GetSolidBrushColor("#1f133f");
                    }
                    break;
                case "Red":
                    if (Property == "Page")
                    {
                        themeColor = this.GetSolidBrushColor("#bc1c49");
                    }
                    if (Property == "ThumbnailViewBg")
                    {
                        themeColor = this.GetSolidBrushColor("#86092c");
                    }
                    if (Property == "ButtonLabel")
                    {
                        themeColor = this.GetSolidBrushColor("#36000c");
                    }
                    break;
                case "DarkPink":
                    if (Property == "Page")
                    {
                        themeColor = this.GetSolidBrushColor("#a100a8");
                    }
                    if (Property == "ThumbnailViewBg")
                    {
                        themeColor = this.GetSolidBrushColor("#59005d");
                    }
                    if (Property == "ButtonLabel")
                    {
                        themeColor = this.GetSolidBrushColor("#28002a");
                    }
                    break;
                // Uses else-if where the other themes use separate ifs. The result is the same
                // because the property values exclude each other.
                case "RoyalBlue":
                    if (Property == "Page")
                    {
                        themeColor = this.GetSolidBrushColor("#094db5");
                    }
                    else if (Property == "ThumbnailViewBg")
                    {
                        themeColor = this.GetSolidBrushColor("#053175");
                    }
                    else if (Property == "ButtonLabel")
                    {
                        themeColor = this.GetSolidBrushColor("#021635");
                    }
                    break;
            }
            // Each call builds a new brush, so two callers never share one brush instance.
            return themeColor;

        }
        /// <summary>
        /// This function is used to get solid brush color
        /// </summary>
        /// <param name="ColorValueInHexa"></param>
        /// <returns></returns>
        public SolidColorBrush GetSolidBrushColor(string ColorValueInHexa)
        {
            // The alpha byte is always 0xFF, so every theme colour is fully opaque.
            byte R11 = Convert.ToByte("FF", 16);
            // Expects "#rrggbb": the three Substring calls read characters 1–2, 3–4 and 5–6 as
            // hex. For "#004c61", R=0x00, G=0x4c (76) and B=0x61 (97). A shorter string makes
            // Substring throw, and a non-hex pair makes Convert.ToByte throw. Neither is caught
            // here.
            byte R12 = Convert.ToByte(ColorValueInHexa.Substring(1, 2), 16);
            byte R13 = Convert.ToByte(ColorValueInHexa.Substring(3, 2), 16);
            byte R14 = Convert.ToByte(ColorValueInHexa.Substring(5, 2), 16);
            SolidColorBrush SolidBrushColor = new SolidColorBrush(Color.FromArgb(R11, R12, R13, R14));
            return SolidBrushColor;
        }
        /// <summary>
        /// This function is used to get encoding name
        /// </summary>
        /// <returns></returns>
        public string GetEncodingName()
        {
            string EncodingName = string.Empty;

            // The switch compares exact strings, so a culture name must match a case label
            // character for character. Any other name falls to the default.
            switch (this.GetOsLanguage())
            {
                case "en-US":
                case "ca-ES":
                case "en":
                case "ca":
                    {
                        // Catalan and English get the same Western European code page as the group
                        // below. They are kept apart only as separate case lists.
                        EncodingName = "windows-1252"; break;

                    }
                case "ja-JP":
                case "ja":
                    {
                        EncodingName = "Shift-JIS"; break;

                    }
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
                    {
                        EncodingName = "windows-1252"; break;

                    }
                case "tr-TR":
                case "tr":
                    {
                        EncodingName = "windows-1254"; break;

                    }
                case "zh-CN":
                case "zh-HANS":
                case "zh-CHS":
                    {
                        EncodingName = "GB2312"; break;

                    }
                case "zh-TW":
                case "zh-MO":
                case "zh-HK":
                case "zh-HANT":
                case "zh-CHT":
                    {
                        EncodingName = "Big5"; break;

                    }
                case "sk-SK":
                case "pl-PL":
                case "cs-CZ":
                case "hu-HU":
                case "cs":
                case "pl":
                case "hu":
                case "sk":
                    {
                        EncodingName = "windows-1250"; break;

                    }
                case "ru-RU":
                case "ru":
                    {
                        EncodingName = "windows-1251"; break;

                    }
                case "el-GR":
                case "el":
                    {
                        EncodingName = "windows-1253"; break;

                    }
                // Unlisted cultures, and the "en-US" fallback from an empty name, all end up with
                // windows-1252.
                default:
                    {
                        EncodingName = "windows-1252"; break;

                    }

            }
            return EncodingName;
        }
        /// <summary>
        /// This function is used to get mfp code page from localization value
        /// </summary>
        /// <param name="iMfpLocalizationValue"></param>
        /// <returns></returns>
        public string GetMfpCodePageFromLocalizationValue(int iMfpLocalizationValue)
        {
            string CodePage = string.Empty;
            // Several values map to windows-1252 here even though GetEncodingName would give
            // another page for the matching culture; the case list alone decides the result. For
            // example, 3 gives windows-1252 while 21 gives GB2312.
            switch (iMfpLocalizationValue)
            {
                case 1:
                    CodePage = "windows-1252"; break;
                case 15:
                    CodePage = "Shift-JIS"; break;
                case 3:     // eSimplifiedChinese
                case 4:     // eTraditionalChinese
                case 5:     // eFrench
                case 6:     // eGerman
                case 7:     // eItalian
                case 8:     // eSpanish
                case 9:     // eDutch
                case 10:    // eSwedish
                case 11:    // eFinish	
                case 16:    // eKorean    
                    CodePage = "windows-1252"; break;
                case 17:    // eTurkish
                    CodePage = "windows-1254"; break;
                case 12:    // eCzechKoju
                case 13:    // eHungarian
                case 14:    // ePolish  
                case 23:   // eSlovery
                    CodePage = "windows-1250"; break;
                case 20: // eTwKoju
                    CodePage = "Big5"; break;
                case 21: // eCnKoju
                    CodePage = "GB2312"; break;
                case 18: // eRussian
                    CodePage = "windows-1251"; break;
                case 19: // eGreek
                    CodePage = "windows-1253"; break;


                //Default Case
                default:
                    // Any value not listed, such as 2 or 22, uses the OS culture instead. The
                    // result therefore depends on the machine the tool runs on.
                    CodePage = this.GetEncodingName(); break;

            }
            return CodePage;

        }
        /// <summary>
        /// This function is used to trim text at center
        /// </summary>
        /// <param name="source"></param>
        /// <param name="TrimLength"></param>
        /// <returns></returns>
        public string TrimTextLengthAtcenter(string source, int TrimLength)
        {
            // Strings no longer than TrimLength come back unchanged. A null source throws here,
            // because this method has no catch.
            if (source.Length > TrimLength)
            {
                string firstpart;
                string lastpart;
                // Keeps TrimLength/2 characters from each end. The result is 2*(TrimLength/2)+4
                // characters, which can be longer than TrimLength. For example, "ABCDEFGHIJ" with
                // TrimLength 6 gives "ABC....HIJ", and with TrimLength 7 it still keeps 3
                // characters per side.
                firstpart = source.Substring(0, TrimLength / 2);
                // Starts TrimLength/2 characters before the end, so the tail slice always runs
                // exactly to the last character.
                lastpart = source.Substring(source.Length - (TrimLength / 2), TrimLength / 2);
                source = firstpart + "...." + lastpart;
            }

            return source;
        }
        /// <summary>
        /// This function is used to trim text strings at center
        /// </summary>
        /// <param name="NewTrimmedString"></param>
        /// <param name="OriginalString"></param>
        /// <returns></returns>
        public string TrimTextStringAtCenter(string NewTrimmedString, string OriginalString)
        {
            string TrimmedText = string.Empty;
            try
            {
                // Always shortens, whatever its length: the first Length/2 and last Length/2
                // characters are kept around three dots. An odd length drops the middle character,
                // so "ABCDE" gives "AB...DE", and "A" gives "...".
                string firsttext = NewTrimmedString.Substring(0, NewTrimmedString.Length / 2);
                string lastText = NewTrimmedString.Substring(NewTrimmedString.Length - (NewTrimmedString.Length / 2), (NewTrimmedString.Length / 2));
                TrimmedText = firsttext + "..." + lastText;
            }
            catch (Exception ex)
            {
                // A null NewTrimmedString lands here. The caller then gets OriginalString
                // unchanged, and the error is logged.
                TrimmedText = OriginalString;
                LogUtility.Logger.WriteLog(ex.Message, "TrimTextStringAtCenter");
            }
            return TrimmedText;

        }

        /// <summary>
        /// This function is used to trim text at end
        /// </summary>
        /// <param name="ScannerName"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        public string TrimTextAtEnd(string ScannerName, int Length)
        {
            string _ScannerName = ScannerName;
            try
            {
                // Only strings longer than Length are cut. For example, "Scanner-Office-3" with
                // Length 10 gives "Scanner-Of...", 13 characters in all.
                if (_ScannerName.Length > Length)
                {
                    _ScannerName = _ScannerName.Substring(0, Length) + "...";
                }
            }
            catch (Exception ex)
            {
                // A null name or a negative Length is logged here, and the input is returned as it
                // was, null included.
                LogUtility.Logger.WriteLog(ex.Message, "TrimTextAtEnd");

            }
            return _ScannerName;
        }
    }
}
