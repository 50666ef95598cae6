/*
 * Builds the name shown for a scanner from four bound values, in multi-binding order: a model, a
 * nickname, a second model and a device name; conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;


namespace NetworkScannerToolNew
{
    public class ScannerNameConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // All four values must be non-null, since ToString is called on each.
            string model1 = values[0].ToString();
            string nickName = values[1].ToString();
            string model2 = values[2].ToString();
            string devName = values[3].ToString();
            string txt = string.Empty;
            // Device name wins unless empty or whitespace, then the first model if non-empty, else
            // the second; e.g. device "", model "A1", nickname "Front" gives "A1   (Front)".
            if(!string.IsNullOrEmpty(devName) && !string.IsNullOrWhiteSpace((devName)))
            {
                txt = devName;
            }
            else if (!string.IsNullOrEmpty(model1))
            {
                txt = model1;
            }
            else
            {
                txt = model2;
            }
            // A whitespace-only nickname is still appended, as only null or empty is skipped.
            if (!string.IsNullOrEmpty(nickName))
            {
                txt = string.Format("{0}   ({1})",txt, nickName);
            }
            return txt;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
