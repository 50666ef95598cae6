/*
 * Maps a ScannerStatus to one of five binding results, chosen by the converter parameter read as
 * an index from 0 to 4. Indexes 0 and 2 give booleans, 1 gives a number, and 3 and 4 give a
 * Visibility. Offline and nonsharpscanner map alike. Ready matches noproductsupport except at
 * index 3, and matches disabled except at index 4. ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using static SerializeManager.Scanner;

namespace NetworkScannerToolNew
{
    public class ScannerStatusConverter : IValueConverter
    {
        #region Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)   
        {
            // The parameter is read with Convert.ToInt32, so a string such as "3" works and a null
            // parameter counts as 0. A non-numeric string throws here, and a value that isn't a
            // ScannerStatus throws from the cast below; both are outside the try.
            int ind = System.Convert.ToInt32(parameter);
            ScannerStatus localdevStatus = (ScannerStatus)value;
            try
            {
                switch (localdevStatus)
                {
                    // Offline gives true at indexes 0 and 2, the int 1 at index 1, and Collapsed
                    // at 3 and 4.
                    case ScannerStatus.offline:
                         if (ind == 0)
                            {
                                return true;
                            }
                            if (ind == 1)
                            {
                                return 1;
                            }
                            if (ind == 2)
                            {
                                return true;
                            }
                            if (ind == 3)
                            {
                                return Visibility.Collapsed;
                            }
                            if (ind == 4)
                            {
                                return Visibility.Collapsed;
                            }                           
                        break;

                    case ScannerStatus.noproductsupport:
                        // Index 0 is not handled for this status or the next two, so it reaches
                        // the final null.
                        if (ind == 1)
                        {
                            // 0.3 is a double, while offline and nonsharpscanner return the int 1,
                            // so the boxed type differs by status.
                            return 0.3;
                        }
                        if (ind == 2)
                        {
                            return false;
                        }
                        if (ind == 3)
                        {
                    // Index 3 is Visible only for noproductsupport.
                    return Visibility.Visible;
                        }
                        if (ind == 4)
                        {
                            return Visibility.Collapsed;
                        }                        
                        break;

                    case ScannerStatus.ready:
                        if (ind == 1)
                        {
                            return 0.3;
                        }
                        if (ind == 2)
                        {
                            return false;
                        }
                        if (ind == 3)
                        {
                            return Visibility.Collapsed;
                        }
                        if (ind == 4)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    case ScannerStatus.disabled:
                        if (ind == 1)
                        {
                            return 0.3;
                        }
                        if (ind == 2)
                        {
                            return false;
                        }
                        if (ind == 3)
                        {
                            return Visibility.Collapsed; 
                        }
                        if (ind == 4)
                        {
                            // Index 4 is Visible only for disabled.
                            return Visibility.Visible;
                        }
                        break;
                    // Gives the same results as offline at every index.
                    case ScannerStatus.nonsharpscanner:
                        if (ind == 0)
                        {
                            return true;
                        }
                        if (ind == 1)
                        {
                            return 1;
                        }
                        if (ind == 2)
                        {
                            return true;
                        }
                        if (ind == 3)
                        {
                            return Visibility.Collapsed;
                        }
                        if (ind == 4)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                }
            }
            catch 
            {
                return Visibility.Collapsed;
            }
            // Other statuses, and indexes not handled for a status, give null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion Methods

    }
}
