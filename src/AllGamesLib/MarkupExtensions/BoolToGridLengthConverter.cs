using System;
using System.Globalization;
using Xamarin.Forms;

namespace AllGamesLib.MarkupExtensions
{
    /// <summary>
    /// True gives an Auto row or column, false one of no size.
    /// </summary>
    public class BoolToGridLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool visible && visible ? GridLength.Auto : new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
