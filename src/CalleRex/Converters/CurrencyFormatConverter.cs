using System;
using System.Globalization;
using Windows.UI.Xaml.Data;

namespace CalleRex.Converters
{
    /// <summary>
    /// An amount as currency text of the current culture, and back; a text that is not an
    /// amount gives 0.
    /// </summary>
    public class CurrencyFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return ((decimal)value).ToString("C", CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            decimal.TryParse(value as string, NumberStyles.Currency, CultureInfo.CurrentCulture, out decimal importo);
            return importo;
        }
    }
}
