/*
 * Reports whether every bound value equals the first under object.Equals, so two nulls count as
 * equal; converting back always throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace MediaAssistant.Printers.Converters
{
    /// <summary>
    /// True when all bound values are equal.
    /// </summary>
    public abstract class IsSameMultiConverter : IMultiValueConverter
    {
        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty array yields true, because All never calls the lambda and values[0] is
            // never read.
            return values.All(o => Equals(o, values[0]));
        }

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
