/*
 * Converts every bound value to decimal before passing the array to the base comparison, so the
 * base sees one numeric type for all inputs whatever their source types.
 */
using System;
using System.Linq;
using System.Text;

namespace MediaAssistant.Printers.Converters
{
    public class IsSameNumberMultiConverter : IsSameMultiConverter
    {
        #region public

        #region constructor

        #endregion

        #region member

        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // System.Convert.ToDecimal turns null into 0 and throws for values it cannot convert,
            // such as non-numeric strings.
            var objects = values.Select(o => (object)System.Convert.ToDecimal(o));
            return base.Convert(objects.ToArray(), targetType, parameter, culture);
        }
        #endregion

        #region static

        #endregion

        #endregion

        #region internal

        #region constructor

        #endregion

        #region member

        #endregion

        #region static

        #endregion

        #endregion

        #region private

        #region constructor

        #endregion

        #region member

        #endregion

        #region static

        #endregion

        #endregion
    }
}
