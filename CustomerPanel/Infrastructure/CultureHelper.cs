using CustomerPanel.Data.Helpers;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web;

namespace CustomerPanel.Infrastructure
{
    /// <summary>
    /// Per-request culture: taken from the "_culture" cookie or else from the browser's accepted
    /// languages, and always one of the implemented cultures (Language.GetAllCultures).
    /// </summary>
    public static class CultureHelper
    {
        /// <summary>
        /// Sets the thread culture and UI culture. A cookie value wins over the accepted languages;
        /// of these the first one that is implemented is used, and English when none is.
        /// </summary>
        public static void SetCultureFromRequest(HttpCookie cultureCookie, string[] userLanguages)
        {
            string cultureName = cultureCookie != null && !string.IsNullOrEmpty(cultureCookie.Value)
                ? GetImplementedCulture(cultureCookie.Value)
                : (userLanguages ?? new string[0]).Select(FindImplementedCulture).FirstOrDefault(c => c != null) ?? GetDefaultCulture();

            CultureInfo culture;
            try
            {
                culture = new CultureInfo(cultureName);
            }
            catch (CultureNotFoundException)
            {
                // The runtime may lack one of the implemented cultures (Mono has no "sr-BA").
                culture = new CultureInfo(GetDefaultCulture());
            }

            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        /// <summary>
        /// Maps a culture name ("de", "de-AT", "DE-de", "de-DE;q=0.8") to the implemented culture of
        /// the same language ("de-DE"); a name of no implemented language gives English.
        /// </summary>
        public static string GetImplementedCulture(string name)
        {
            return FindImplementedCulture(name) ?? GetDefaultCulture();
        }

        private static string FindImplementedCulture(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            // Accept-Language entries may carry a quality value: "en-US;q=0.8".
            name = name.Split(';')[0].Trim();

            var cultures = Language.GetAllCultures();

            var exact = cultures.FirstOrDefault(c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
            if (exact != null)
            {
                return exact;
            }

            var language = name.Split('-')[0].ToLowerInvariant();

            // English of an unlisted region takes the default English (en-GB or en-US).
            if (language == "en")
            {
                return GetDefaultCulture();
            }

            // Norwegian (Bokmål "nb" or plain "no") is served as Nynorsk, see Cultures.No.
            if (language == "nb" || language == "no")
            {
                language = "nn";
            }

            return cultures.FirstOrDefault(c => c.StartsWith(language + "-", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The same English as Language.GetCulture falls back to: en-US for Altum, en-GB for XL.
        /// </summary>
        private static string GetDefaultCulture()
        {
            return AppSettings.GetApplicationType.Equals(ApplicationType.Altum) ? Cultures.En : Cultures.EnGb;
        }
    }
}
