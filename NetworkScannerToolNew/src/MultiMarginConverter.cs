/*
 * Chooses a top margin for a WPF multi-binding from two Visibility values, the first read as the
 * book setting's and the second as the simplex setting's. It returns a zero Thickness when both
 * are collapsed and otherwise a top offset of 70 or 138. ConvertBack returns null, so the binding
 * works one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NetworkScannerToolNew
{
    public class MultiMarginConverter : IMultiValueConverter
    {
        #region Methods

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                Visibility visibiltyBook = (Visibility)values[0];
                Visibility visibiltySimplex = (Visibility)values[1];

                Thickness thicknessBookAndSim = new Thickness(0, 0, 0, 0);

                if (visibiltyBook == Visibility.Collapsed && visibiltySimplex == Visibility.Collapsed)
                {
                    return thicknessBookAndSim;
                }

                // Tested in order. Visible/Visible gives 70 here. Collapsed/Visible fails this
                // test and gets 138 below. Hidden/Hidden matches neither test and keeps zero.
                if (visibiltyBook == Visibility.Visible || visibiltySimplex == Visibility.Collapsed)
                {
                    thicknessBookAndSim = new Thickness(0, 70, 0, 0);
                }
                else if (visibiltyBook == Visibility.Collapsed || visibiltySimplex == Visibility.Visible)
                {
                    thicknessBookAndSim = new Thickness(0, 138, 0, 0);
                }

                return thicknessBookAndSim;
            }

            catch
            {
                // Fewer than two values, or a value that isn't a Visibility, ends here. UnsetValue
                // makes the binding use its FallbackValue, or the target's default if none is set.
                return DependencyProperty.UnsetValue;

            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion Methods

    }

}
