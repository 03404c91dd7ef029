using System;

namespace AllGames_Together.Localization
{
    /// <summary>
    /// A platform's language tag such as "de-CH" (or "de_CH"): LanguageCode is its language part.
    /// </summary>
    public class PlatformCulture
    {
        public PlatformCulture(string platformCultureString)
        {
            if (string.IsNullOrEmpty(platformCultureString))
                throw new ArgumentException("Expected culture identifier", nameof(platformCultureString));

            PlatformString = platformCultureString.Replace("_", "-");
            var dashIndex = PlatformString.IndexOf("-", StringComparison.Ordinal);
            LanguageCode = dashIndex > 0 ? PlatformString.Substring(0, dashIndex) : PlatformString;
        }

        public string PlatformString { get; }

        public string LanguageCode { get; }
    }
}
