/*
 * Maps a printer model name to a WPF Visibility for one-way binding. The ten model strings listed
 * in Convert give Visible, and any other value, including null or a non-string, gives Collapsed.
 * ModelNameToRoll1StringConverter switches on the same ten strings, so both lists have to be
 * edited together.
 */
namespace MediaAssistant.Printers.P85
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    internal class DoubleRollModelToVisibleConverter : IValueConverter
    {
        #region Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as string)
            {
                case "SC-P8500D Series":
                case "SC-P6500D Series":
                case "SC-T3700D Series":
                case "SC-T5700D Series":
                case "SC-T7700D Series":
                case "SC-P8500DL Series":
                case "SC-T5700DM Series":
                case "SC-T7700DL Series":
                case "SC-T7700DM Series":
                case "SC-P8500DM Series":
                    return Visibility.Visible;
                default:
                    return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so bindings using this converter have to be
            // one-way.
            throw new NotSupportedException();
        }

        #endregion Methods
    }
}
