/*
 * Maps a search record's status value to its localized grid text for one-way WPF bindings, using
 * the MediaAssistant.Printers resources rather than the application's own.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MediaAssistant.Core.Entities;
using MediaAssistant.Printers.Properties;

namespace MediaAssistant.Views
{
    class SearchRecordStatusTypeDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws on this unboxing, because the enum type cannot hold null.
            SearchRecordStatusType type = (SearchRecordStatusType)value;
            // Any status outside the four cases below keeps this empty string, so the grid cell
            // shows blank text.
            string result = string.Empty;

            switch (type)
            {
                case SearchRecordStatusType.NotRegistered:
                    result = Resources.Str_MainWindow_GridValue_StatusNotRegistered;
                    break;
                case SearchRecordStatusType.NotAcquired:
                    result = Resources.Str_MainWindow_GridValue_StatusNotAcquired;
                    break;
                case SearchRecordStatusType.Registered:
                    result = Resources.Str_MainWindow_GridValue_StatusRegistered;
                    break;
                case SearchRecordStatusType.UpdateAvailable:
                    result = Resources.Str_MainWindow_GridValue_StatusUpdateAvailable;
                    break;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Status text is display-only, so the binding must be one-way or this throws.
            throw new NotSupportedException();
        }
    }
}
