/*
 * Turns a nullable media type code into its localized display name, where null means the All
 * filter choice; conversion works one way only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using MediaAssistant.Printers.Properties;

namespace MediaAssistant.Converters
{
    public class ContentServerMediaTypeConverter : IValueConverter
    {
        /// <summary>
        /// The strings are read from the resources once, when the class is first initialized, so a
        /// later change of UI culture does not update them.
        /// </summary>
        public static readonly Dictionary<int, string> MediaTypes = new Dictionary<int, string>
        {
            {1, Resources.Str_MediaType_Common_PhotoPaper},
            {2, Resources.Str_MediaType_Common_ProofingPaper},
            {3, Resources.Str_MediaType_Common_MattePaper},
            {4, Resources.Str_MediaType_Common_FineArtPaper},
            {5, Resources.Str_MediaType_Common_Canvas},
            {6, Resources.Str_MediaType_Common_PlanePaper},
            {7, Resources.Str_MediaType_Common_PostCard},
            {8, Resources.Str_MediaType_Common_DiskLabel},
            {9, Resources.Str_MediaType_Common_CAD},
            {254, Resources.Str_MediaType_Common_Others},
            {255, Resources.Str_MediaType_Common_UserCustomPaper}
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? mediaType = (int?)value;

            if (mediaType == null) return Resources.Str_MainWindow_ComboBox_All;

            // A code outside the table, such as 10, leaves media null, so the binding receives
            // null rather than a label.
            MediaTypes.TryGetValue(mediaType.Value, out string media);

            return media;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
