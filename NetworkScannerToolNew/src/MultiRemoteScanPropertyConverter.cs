/*
 * Picks a localized label from a multi-binding's two values. When the first value is "simplex", it
 * returns the current culture's string resource keyed by that value; otherwise it uses the
 * resource keyed by the second value. ConvertBack returns null.
 */
using NetworkScannerToolNew;
using System;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace NetworkScannerToolNew
{
    public class MultiRemoteScanPropertyConverter : IMultiValueConverter
    {
        #region Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The two true arguments load the set if it isn't loaded yet and fall back to a
                // parent culture's set. GetString returns null for an absent key, and that null
                // becomes the result.
                ResourceSet lst = Localization.Resources.ResourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentCulture, true, true);
                Object obj = values[0];
                if (values[0].Equals("simplex"))
                {
                    obj = lst.GetString(System.Convert.ToString(values[0]));
                }
                else if (values[1].Equals("book"))
                {
                    obj = lst.GetString(System.Convert.ToString(values[1]));
                }
                else
                {
                    obj = lst.GetString(System.Convert.ToString(values[1]));
                }

                return obj;
            }

            catch
            {
                // A null value, too few values or an exception from the resource lookup ends here
                // with this fixed text.
                return "Hardware Issuse";
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion Methods

    }
}
