/*
 * Exposes a bound list as a sequence that keeps only its MediaRecord elements; conversion works
 * one way only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using MediaAssistant.Properties;
using MediaAssistant.Core.UseCases.MediaManagement;

namespace MediaAssistant.Converters
{
    public class MediaRecordConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // OfType is deferred, so filtering happens when the binding target enumerates, and
            // elements of other types are dropped.
            return (value as IList).OfType<MediaRecord>().AsEnumerable();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
