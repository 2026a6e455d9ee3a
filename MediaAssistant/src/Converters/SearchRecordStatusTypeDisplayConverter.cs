/*
 * Maps a search record status to a localized label for display; conversion works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MediaAssistant.Properties;
using MediaAssistant.Core.Entities;

namespace MediaAssistant.Converters
{
    public class SearchRecordStatusTypeDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed SearchRecordStatusType; a null value fails at this
            // unboxing cast.
            var status = (SearchRecordStatusType)value;
            var str = string.Empty;

            // Several statuses share a label: MediaAvailable and PlexMediaAvailable both show the
            // downloadable text, and MediaNotAvailable and InstallerReady both show the downloaded
            // text.
            switch (status)
            {
                case SearchRecordStatusType.MediaAvailable:
                case SearchRecordStatusType.PlexMediaAvailable:
                    str = Resources.Str_MainWindow_GridValue_StatusDownloadable;
                    break;
                case SearchRecordStatusType.MediaNotAvailable:
                    str = Resources.Str_MainWindow_GridValue_StatusDownloaded;
                    break;
                case SearchRecordStatusType.UpdateAvailable:
                    str = Resources.Str_MainWindow_GridValue_StatusUpdateAvailable;
                    break;
                case SearchRecordStatusType.InstallerReady:
                    str = Resources.Str_MainWindow_GridValue_StatusDownloaded;
                    break;
                // Any status not listed above yields string.Empty rather than null, so the target
                // shows blank text.
                default:
                    break;
            }

            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
