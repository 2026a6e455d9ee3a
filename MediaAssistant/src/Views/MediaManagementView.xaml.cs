using MediaAssistant.Core.UseCases.MediaManagement;
using MediaAssistant.Printers.SDK;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MediaAssistant.Views
{
    using Properties = MediaAssistant.Printers.Properties;
    /// <summary>
    /// MediaManagementView.xaml の相互作用ロジック
    /// </summary>
    public partial class MediaManagementView : UserControl
    {
        public MediaManagementView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Shows a MediaType as a grid label. The value must be a boxed MediaType, because null throws
    /// on unboxing. Any member other than Standard or Cloned shows the Other text.
    /// </summary>
    class MediaTypeDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            MediaType mediaType = (MediaType)value;
            string result = string.Empty;
            switch (mediaType)
            {
                case MediaType.Standard:
                    result = Properties.Resources.Str_MainWindow_GridValue_TypeStandard;
                    break;
                case MediaType.Cloned:
                    result = Properties.Resources.Str_MainWindow_GridValue_TypeClone;
                    break;
                default:
                    result = Properties.Resources.Str_MainWindow_GridValue_TypeOther;
                    break;
            }

            return result;
        }

        /// <summary>
        /// One-way only: the grid never writes a label back into a MediaType.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Shows a RecordStatusType as a grid label. Only Applied reads as registered; NotAcquired
    /// and any other value both fall back to the not-acquired text.
    /// </summary>
    class RecordStatusTypeDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RecordStatusType mediaType = (RecordStatusType)value;
            string result = string.Empty;
            switch (mediaType)
            {
                case RecordStatusType.NotAcquired:
                    result = Properties.Resources.Str_MainWindow_GridValue_StatusNotAcquired;
                    break;
                case RecordStatusType.Applied:
                    result = Properties.Resources.Str_MainWindow_GridValue_StatusRegistered;
                    break;
                default:
                    result = Properties.Resources.Str_MainWindow_GridValue_StatusNotAcquired;
                    break;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
