/*
 * Turns a bound scan-setting value into display text. It first tries the current culture's
 * resource string keyed by the value's text, then fixed resolution labels for "100" to "600". For
 * CustomSize1 to CustomSize5 it uses the name of the original size held by the session from
 * RemoteScanSession.GetInstance. When nothing matches, the value is returned unchanged, and any
 * exception yields the value as a string. Reading a custom size can also reset the session's
 * OriginalSize to "auto" when its id has no matching item.
 */
using NetworkScannerToolNew;
using NetworkScannerToolNew.Localization;
using RemoteScan.ScanSettings;
using System;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace NetworkScannerToolNew
{
    public class RemoteScanPropertyConverter : IValueConverter
    {
        #region Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                ResourceSet lst = Localization.Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentCulture, true, true);
                Object obj = lst.GetString(System.Convert.ToString(value));

                // Runs only when no resource key matched. For example, "300" with no such key maps
                // to Resolution300Text, while "250" stays null and is returned as the raw value.
                if (obj == null)
                {
                    if (value != null && value.ToString() == "100")
                    {
                        obj = Resources.Resolution100Text;
                    }
                    else if (value != null && value.ToString() == "150")
                    {
                        obj = Resources.Resolution150Text;
                    }
                    else if (value != null && value.ToString() == "200")
                    {
                        obj = Resources.Resolution200Text;
                    }
                    else if (value != null && value.ToString() == "300")
                    {
                        obj = Resources.Resolution300Text;
                    }
                    else if (value != null && value.ToString() == "400")
                    {
                        obj = Resources.Resolution400Text;
                    }
                    else if (value != null && value.ToString() == "600")
                    {
                        obj = Resources.Resolution600Text;
                    }
                }

                if (value != null)
                {
                    // These five ids overwrite any text found above with the session's current
                    // original size name, not with a label for the id itself.
                    if (value.ToString().Equals("CustomSize1") || value.ToString().Equals("CustomSize2") || value.ToString().Equals("CustomSize3") || value.ToString().Equals("CustomSize4") || value.ToString().Equals("CustomSize5"))
                    {
                        string originalSize = string.Empty;
                        RemoteScanSession session = RemoteScanSession.GetInstance();
                        if (session.OriginalSize.Contains("CustomSize"))
                        {
                            CustomSizeItem item = session.CustomSizeItemsList.FirstOrDefault(i => i.Id.Equals(session.OriginalSize));
                            if (item != null)
                            {
                                originalSize = item.SizeName;
                            }
                            else
                            {
                                // An id with no matching item is reset to "auto" on the shared
                                // session, so later reads also see auto.
                                session.OriginalSize = "auto";
                                originalSize = Localization.Resources.auto;
                            }
                        }
                        else
                        {
                            string localizedOriginalSize = lst.GetString(session.OriginalSize);
                            originalSize = localizedOriginalSize;
                        }

                        // The last fallback is the raw OriginalSize. Anything longer than 20
                        // characters is cut to 17 plus "...", so a 25-character id shows as 20
                        // characters.
                        if (string.IsNullOrEmpty(originalSize))
                        {
                            originalSize = session.OriginalSize;
                            if (originalSize.Length > 20)
                            {
                                originalSize = originalSize.Substring(0, 17) + "...";
                            }
                        }
                        obj = originalSize;
                    }
                }

                return obj == null ? value : obj;
            }

            catch
            {
                // A null OriginalSize or an exception from a resource lookup ends here.
                // Convert.ToString gives an empty string for a null value.
                return System.Convert.ToString(value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion Methods

    }
}
