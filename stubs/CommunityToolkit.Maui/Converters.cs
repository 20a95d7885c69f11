// Stand-in for CommunityToolkit.Maui.Converters: InvertedBoolConverter and IsListNullOrEmptyConverter.
using System.Collections;
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public class InvertedBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : throw new ArgumentException("InvertedBoolConverter: value must be a bool");

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value, targetType, parameter, culture);
}

/// <summary>True when the value is null or an IEnumerable without items.</summary>
public class IsListNullOrEmptyConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value switch
        {
            null => true,
            IEnumerable list => !list.GetEnumerator().MoveNext(),
            _ => throw new ArgumentException("IsListNullOrEmptyConverter: value must be an IEnumerable")
        };

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
