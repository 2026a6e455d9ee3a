/*
 * Filters a bound list down to its SearchRecord elements for a one-way binding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using MediaAssistant.Properties;
using MediaAssistant.Core.Entities;

namespace MediaAssistant.Converters
{
    public class SearchRecordConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not an IList becomes null here, and OfType then throws
            // ArgumentNullException.
            return (value as IList).OfType<SearchRecord>().AsEnumerable();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
