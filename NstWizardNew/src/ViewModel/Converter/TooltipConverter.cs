namespace NstWizardNew.ViewModel.Converter
{
    #region using directives
    using System;
    using System.Diagnostics.CodeAnalysis; // SuppressMessage
    using System.Globalization; // CultureInfo
    using System.Runtime.InteropServices; // ComVisible
    using System.Windows; // Visibility
    using System.Windows.Controls;
    using System.Windows.Data; // IValueConverter
    #endregion

    /// <summary>
    /// This class is used to format the tooltip based on the input string
    /// </summary>
    public class TooltipConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="language">The language.</param>
        /// <returns>string value</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            try
            {
                TextBlock txtTooltip = new TextBlock();
                string strValue = System.Convert.ToString(value);

                if ((strValue == string.Empty) || (strValue == null))
                {
                    return null;
                }

                txtTooltip.TextWrapping = TextWrapping.Wrap;
                txtTooltip.Text = strValue;

                txtTooltip.Width = 200;
                return txtTooltip;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="language">The language.</param>
        /// <returns>object value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            bool isHidden = value is Visibility && (Visibility)value == Visibility.Collapsed;

            return isHidden;
        }

        #endregion Methods
    }
}
