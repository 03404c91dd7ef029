using System.Globalization;

namespace AllGames_Together.Interfaces
{
    /// <summary>
    /// The platform's language, as a .NET culture, and the culture the app then runs in.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
