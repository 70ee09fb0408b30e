/*
 * Multi-binding converter that combines bound values with logical OR, where only the boolean true
 * counts, so nulls and other types act as false.
 */
namespace Keysight.Velmevio.Apps.UsbTypeCIaController.Converters
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    internal class BoolOrConverter : IMultiValueConverter
    {
        public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
        {
            // An empty array yields false.
            var result = values.Any( value => value is bool && (bool)value );
            return result;
        }

        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
        {
            throw new NotSupportedException( "BoolOrConverter is a OneWay converter." );
        }
    }
}
