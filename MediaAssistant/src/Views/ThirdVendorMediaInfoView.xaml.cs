/*
 * Third-party media guidance view plus three value converters that work in one direction only.
 * VisibilityConverter ignores its input and shows content only when Settings.Region is JP and
 * Settings.UILangName is ja. IsSupportedConverter and GuideMessageConverter map a printer model
 * name to a supported flag and to the matching guide message.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MediaAssistant.Core.Entities;
namespace MediaAssistant.Views
{
    using Properties = MediaAssistant.Printers.Properties;
    /// <summary>
    /// Interaction logic for ThirdVendorMediaInfoView.xaml
    /// </summary>
    public partial class ThirdVendorMediaInfoView : UserControl
    {
        public ThirdVendorMediaInfoView()
        {
            InitializeComponent();
        }
    }

    public class VisibilityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Both comparisons are exact and case-sensitive, so a region of jp would hide the
            // content.
            if (Settings.Region == "JP" && Settings.UILangName == "ja")
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Throws because the converter only works from source to target.
            throw new NotSupportedException();
        }
    }


    internal class IsSupportedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string becomes null and falls to the default, false.
            switch (value as string)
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

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }






    internal class GuideMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Uses the same four model names as IsSupportedConverter; adding a model to only one
            // would pair a supported flag with the not-supported message, or the reverse.
            switch (value as string)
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

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
