/*
 * Multi-binding converter that combines bound values with logical AND, treating any value that is
 * not a boolean, including null, as true.
 */
namespace Keysight.Velmevio.Apps.UsbTypeCIaController.Converters
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    internal class BoolAndConverter: IMultiValueConverter
    {
        public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
        {
            // Example: {true, null} yields true, {true, false} yields false, and an empty array
            // yields true.
            var result = values.All( value => !( value is bool ) || (bool) value );
            return result;
        }

        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
        {
            throw new NotSupportedException( "BoolAndConverter is a OneWay converter." );
        }
    }
}
