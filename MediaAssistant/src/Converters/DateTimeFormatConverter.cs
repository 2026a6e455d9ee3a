/*
 * Formats a bound DateTime as a short date string for one-way WPF bindings; converting back is not
 * supported.
 */
using System;
using System.Windows.Data;

namespace MediaAssistant.Converters {
  public class DateTimeFormatConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      // Unboxes the value directly, so null or any non-DateTime value throws; the short format
      // follows the current thread culture, not the culture argument.
      return ((DateTime)value).ToShortDateString();
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      throw new NotSupportedException();
    }
  }
}
