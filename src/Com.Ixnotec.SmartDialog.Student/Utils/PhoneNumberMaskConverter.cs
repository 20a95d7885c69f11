/*
 * One-way converter that shows a value's string form masked by CommonUtils.MaskPhoneNumber, and an
 * empty string for null.
 */
using System.Globalization;

namespace Com.Ixnotec.SmartDialog.Student.Utils
{
    public class PhoneNumberMaskConverter : IValueConverter
    {
        public object Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            return value != null ? 
                CommonUtils.MaskPhoneNumber(value.ToString()) : string.Empty;
        }

        /// <summary>
        /// Edits never flow back as a phone number; this returns an empty string for any input.
        /// </summary>
        public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
        {
            return string.Empty;
        }
    }
}
