/*
 * Chooses the roll caption text for a printer model name. The ten model strings listed in Convert
 * get the Roll1 caption resource, while any other value, null or non-string included, gets the
 * roll-paper caption. The list matches DoubleRollModelToVisibleConverter, so a model that
 * converter makes visible also gets the Roll1 caption.
 */
namespace MediaAssistant.Printers.P85
{
    using MediaAssistant.Printers.Properties;
    using System;
    using System.Globalization;
    using System.Windows.Data;

    internal class ModelNameToRoll1StringConverter : IValueConverter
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
                    return Resources.Str_EditDialog_Caption_Roll1;
                default:
                    return Resources.Str_EditDialog_Caption_RollPaper;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so this converter only works in one-way bindings.
            throw new NotSupportedException();
        }

        #endregion Methods
    }
}
