namespace NstWizardNew.ViewModel.Converter
{
    #region using directives
    using System;
    using System.Diagnostics.CodeAnalysis; // SuppressMessage
    using System.Globalization; // CultureInfo
    using System.Runtime.InteropServices; // ComVisible
    using System.Windows; // Visibility
    using System.Windows.Data; // IValueConverter
    #endregion

    /// <summary>
    /// This class is used to format the input string
    /// </summary>
    public class StringFormatConverter : IValueConverter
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
            string strRes = string.Empty;
            try
            {
                string strValue = System.Convert.ToString(value);
                string strParam = System.Convert.ToString(parameter);

                // Assigns the format string to result
                strRes = string.Format(strValue, strParam);
            }
            catch
            {
                return null;
            }

            return strRes;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="language">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            bool isHidden = value is Visibility && (Visibility)value == Visibility.Collapsed;

            return isHidden;
        }

        #endregion Methods
    }
}
