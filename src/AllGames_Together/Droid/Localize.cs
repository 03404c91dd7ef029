/*
 * Android localization service, registered with the Xamarin.Forms dependency service, that turns
 * the device's Java default locale into a .NET CultureInfo and applies a culture to the current
 * thread. The locale string, such as en_US, gets its underscore replaced by a hyphen and a few
 * Android codes remapped before it is tried as a culture. If that fails, a fallback built from its
 * language code is tried, and English is the last resort.
 */
using System;
using System.Globalization;
using System.Threading;
using AllGames_Together.Droid;
using AllGames_Together.Interfaces;
using AllGames_Together.Localization;
using Java.Util;
using Xamarin.Forms;

[assembly: Dependency(typeof(Localize))]
namespace AllGames_Together.Droid
{
    [System.ComponentModel.Localizable(false)]
    public class Localize : ILocalize
    {
        public void SetLocale(CultureInfo ci)
        {
            // Sets both formatting and resource lookup culture, for the calling thread only.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            String androidLanguage = "en";
            var androidLocale = Java.Util.Locale.Default;
            androidLanguage = AndroidToDotnetLanguage(androidLocale.ToString().Replace("_", "-"));

            CultureInfo ci = null;

            try
            {
                ci = new CultureInfo(androidLanguage);
            }
            catch (CultureNotFoundException)
            {
                try
                {
                    ci = new CultureInfo(ToDotnetFallbackLanguage(new PlatformCulture(androidLanguage)));
                }
                catch (CultureNotFoundException)
                {
                    ci = new CultureInfo("en");
                }
            }
            return ci;
        }
        string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;
            // Malay region variants collapse to plain ms, while Android's in-ID and gsw-CH become
            // id-ID and de-CH; other values pass through unchanged.
            switch (androidLanguage)
            {
                case "ms-BN":
                case "ms-MY":
                case "ms-SG":
                    netLanguage = "ms";
                    break;
                case "in-ID":
                    netLanguage = "id-ID";   // Fix for Indonesian language
                    break;
                case "gsw-CH":
                    netLanguage = "de-CH";   // Fix for Switz. German language
                    break;
            }
            return netLanguage;
        }
        string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);

            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH";  // equivalent to German (Switzerland) for this app
                    break;
            }
            return netLanguage;
        }
    }
}
