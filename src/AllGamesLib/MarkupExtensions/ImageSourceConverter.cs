using System;
using System.Globalization;
using Xamarin.Forms;

namespace AllGamesLib.MarkupExtensions
{
    /// <summary>
    /// Turns a file name into an ImageSource.
    /// </summary>
    public class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string, null included, gives no image instead of an error.
            return value is string file ? ImageSource.FromFile(file) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a TwoWay binding through this throws on write-back.
            throw new NotSupportedException();
        }
    }
}
