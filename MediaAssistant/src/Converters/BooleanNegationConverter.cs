/*
 * Negates a bool in both binding directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MediaAssistant.Converters
{
    /// <summary>
    /// Boolean값 반전을 위한 컨버터
    /// </summary>
    public class BooleanNegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a bool, including null, converts to true; true gives false and
            // false gives true. ConvertBack behaves the same way.
            return !(value is bool b) || !b;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b) || !b;
        }
    }
}
