using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AllGamesLib.MarkupExtensions
{
    /// <summary>
    /// {ext:Translate Text=Key} gives the resource named Key in AppResources.Culture.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return Text == null ? string.Empty : AppResources.ResourceManager.GetString(Text, AppResources.Culture);
        }
    }
}
