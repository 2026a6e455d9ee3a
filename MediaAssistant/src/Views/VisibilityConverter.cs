/*
 * Three one-way binding converters. VisibilityConverter ignores the bound value and shows an
 * element only for region JP with UI language ja; IsSupportedConverter and GuideMessageConverter
 * map a model name string to a support flag or to the matching guide message. Each ConvertBack
 * throws, so they suit only one-way bindings.
 */
using MediaAssistant.Core.Entities;
using System;
using System.Globalization;
using System.Windows.Data;

namespace MediaAssistant.Views
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // string.Equals is ordinal and case-sensitive, so "jp" or "JA" gives Collapsed.
            if(Settings.Region.Equals("JP") && Settings.UILangName.Equals("ja"))
            {
                return System.Windows.Visibility.Visible;
            }
            return System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    class IsSupportedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Constant patterns match only a string equal to one of the four names; null, other
            // types or other spellings give false.
            switch (value)
            {
                case "SC-P900 Series":
                case "SC-PX1VL":
                case "SC-P700 Series":
                case "SC-PX1V":
                    return true;
                default:
                    return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    class GuideMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Uses the same four names as IsSupportedConverter; a name added to only one list
            // makes the support flag and guide text disagree.
            switch (value)
            {
                case "SC-P900 Series":
                case "SC-PX1VL":
                case "SC-P700 Series":
                case "SC-PX1V":
                    return Properties.Resources.Str_Message_RecommendMediaDownload_SupportedGuide;
                default:
                    return Properties.Resources.Str_Message_RecommendMediaDownload_NotSupportedGuide;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
