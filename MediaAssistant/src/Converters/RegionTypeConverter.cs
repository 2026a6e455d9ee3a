/*
 * Maps a RegionTypes value to its localized combo-box label for one-way WPF display; converting
 * back is not supported.
 */
using System;
using System.Windows.Data;
using MediaAssistant.Core.Entities;
using MediaAssistant.Printers.Properties;

namespace MediaAssistant.Converters {
  public class RegionTypeConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      // Any value other than Global or Local, including null, matches no case and yields this
      // empty string.
      var str = string.Empty;
      switch (value) {
        case RegionTypes.Global:
          str = Resources.Str_MainWindow_ComboBox_Global;
          break;
        case RegionTypes.Local:
          str = Resources.Str_MainWindow_ComboBox_Local;
          break;
      }

      return str;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      throw new NotSupportedException();
    }
  }
}
