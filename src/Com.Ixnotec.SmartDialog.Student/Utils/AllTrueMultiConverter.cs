/*
 * Multi-binding converter whose Convert yields true only if every bound value is a boolean true.
 * An empty values array also gives true.
 */
using System.Globalization;
using System.Linq;

namespace Com.Ixnotec.SmartDialog.Student.Utils
{
    public class AllTrueMultiConverter : IMultiValueConverter
    {
        public object? Convert(object?[]? values, Type? targetType, object? parameter, CultureInfo? culture)
        {
            // A null values array, or a target type that cannot hold a bool, yields false.
            if (values == null || !targetType!.IsAssignableFrom(typeof(bool)))
            {
                return false;
            }

            foreach (var item in values)
            {
                // Any null, non-bool or false entry ends the check with false.
                if (item is not bool b || !b)
                {
                    return false;
                }
            }

            return true;
        }

        public object?[]? ConvertBack(object? value, Type[]? targetTypes, object? parameter, CultureInfo? culture)
        {
            if (value is not bool b || targetTypes!.Any(t => !t.IsAssignableFrom(typeof(bool))))
            {
                return null;
            }
            

            // Sends true to every source when true is written back; false yields null instead of
            // per-source values.
            return b ? targetTypes!.Select(t => (object)true).ToArray() : null;
        }
    }
}
