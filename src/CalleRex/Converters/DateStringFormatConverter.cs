using System;
using System.Globalization;
using Windows.UI.Xaml.Data;

namespace CalleRex.Converters
{
    /// <summary>
    /// A date as short date text of the current culture, and back; a text that is not a date
    /// gives the default date.
    /// </summary>
    public class DateStringFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return ((DateTime)value).ToString("d", CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            DateTime.TryParse(value as string, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime data);
            return data;
        }
    }
}
