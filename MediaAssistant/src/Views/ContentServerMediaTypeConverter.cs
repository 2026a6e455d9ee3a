/*
 * Turns a nullable integer media-type code into display text for WPF bindings by looking it up in
 * a fixed code-to-string table. A null code maps to the "All" label so an unfiltered choice can be
 * shown. Converting text back to a code is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using MediaAssistant.Properties;

namespace MediaAssistant.Views
{
    public class ContentServerMediaTypeConverter : IValueConverter
    {
        /// <summary>
        /// Built once, on first use of the class, so its strings are the resource values resolved
        /// at that moment; codes 9 to 253 have no entry.
        /// </summary>
        public static readonly Dictionary<int, string> MediaTypes = new Dictionary<int, string>()
        {
            { 1, Resources.Str_MediaType_Common_PhotoPaper },
            { 2, Resources.Str_MediaType_Common_ProofingPaper },
            { 3, Resources.Str_MediaType_Common_MattePaper },
            { 4, Resources.Str_MediaType_Common_FineArtPaper },
            { 5, Resources.Str_MediaType_Common_Canvas },
            { 6, Resources.Str_MediaType_Common_PlanePaper },
            { 7, Resources.Str_MediaType_Common_PostCard },
            { 8, Resources.Str_MediaType_Common_DiskLabel },
            { 254, Resources.Str_MediaType_Common_Others },
            { 255, Resources.Str_MediaType_Common_UserCustomPaper }
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? mediaType = (int?)value;
            string mediaTypeStr;

            if (mediaType.HasValue)
            {
                // An unmapped code such as 9 leaves mediaTypeStr null, so the binding receives
                // null instead of text.
                MediaTypes.TryGetValue(mediaType.Value, out mediaTypeStr);
            }
            else
            {
                mediaTypeStr = Resources.Str_MainWindow_ComboBox_All;
            }

            return mediaTypeStr;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
