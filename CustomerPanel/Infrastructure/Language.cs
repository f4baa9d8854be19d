/*
 * Holds the list of cultures the panel offers and maps between culture names and the numeric
 * language ids used for resources. GetLangId and GetCulture are not exact inverses: GetLangId
 * covers all 34 cultures, while GetCulture maps back only ids 1 to 13 and sends any other id to an
 * English culture chosen by application type. Current reads the running thread's culture, so its
 * value depends on the thread culture at the moment of the call.
 */
using System.Collections.Generic;
using CustomerPanel.Data.Helpers;
using System.Threading;

namespace CustomerPanel.Infrastructure
{
    public static class Language
    {
        /// <summary>
        /// A new list is built on each call, so a caller can change it without affecting others.
        /// Its 34 names match the cases of GetLangId one for one.
        /// </summary>
        public static List<string> GetAllCultures()
        {
            return new List<string>
            {
                "pl-PL",
                "en-GB",
                "en-US",
                "de-DE",
                "fr-FR",
                "ru-RU",
                "uk-UA",
                "sk-SK",
                "cs-CZ",
                "lt-LT",
                "hu-HU",
                "nn-NO",
                "it-IT",
                "bg-BG",
                "da-DK",
                "el-GR",
                "es-ES",
                "fi-FI",
                "nl-NL",
                "pt-PT",
                "ro-RO",
                "hr-HR",
                "et-EE",
                "be-BY",
                "is-IS",
                "sv-SE",
                "lv-LV",
                "sr-BA",
                "sl-SI",
                "mk-MK",
                "tr-TR",
                "ja-JP",
                "sq-AL",
                "ka-GE"
            };
        }

        /// <summary>
        /// Culture-to-id map used for resources (the ids of ApplicationLanguage). en-GB and en-US
        /// share id 2. Unknown cultures fall back to 2.
        /// </summary>
        public static byte GetLangId(string culture)
        {
            // Matching is exact and case-sensitive, so "en-gb" or a neutral "en" gets the default.
            // The ids do not follow list order; for example, uk-UA is 4 and fr-FR is 5.
            switch (culture)
            {
                case "pl-PL": return 1;
                case "en-GB": return 2;
                case "en-US": return 2;
                case "de-DE": return 3;
                case "fr-FR": return 5;
                case "ru-RU": return 8;
                case "uk-UA": return 4;
                case "sk-SK": return 7;
                case "cs-CZ": return 6;
                case "lt-LT": return 24;
                case "hu-HU": return 26;
                case "nn-NO": return 15;
                case "it-IT": return 14;
                case "bg-BG": return 9;
                case "da-DK": return 10;
                case "el-GR": return 11;
                case "es-ES": return 12;
                case "fi-FI": return 13;
                case "nl-NL": return 16;
                case "pt-PT": return 17;
                case "ro-RO": return 18;
                case "hr-HR": return 19;
                case "et-EE": return 20;
                case "be-BY": return 21;
                case "is-IS": return 22;
                case "sv-SE": return 23;
                case "lv-LV": return 25;
                case "sr-BA": return 27;
                case "sl-SI": return 28;
                case "mk-MK": return 29;
                case "tr-TR": return 30;
                case "ja-JP": return 31;
                case "sq-AL": return 32;
                case "ka-GE": return 33;

                default: return 2;
            }
        }

        /// <summary>
        /// The inverse of GetLangId for the ids 1 to 13 (id 2 gives en-GB).
        /// </summary>
        public static string GetCulture(byte lang)
        {
            // A round trip can lose the culture. GetCulture(GetLangId("en-US")) gives "en-GB", and
            // GetCulture(GetLangId("lt-LT")), which is GetCulture(24), falls to the default below.
            switch (lang)
            {
                case 1: return "pl-PL";
                case 2: return "en-GB";
                case 3: return "de-DE";
                case 4: return "uk-UA";
                case 5: return "fr-FR";
                case 6: return "cs-CZ";
                case 7: return "sk-SK";
                case 8: return "ru-RU";
                case 9: return "bg-BG";
                case 10: return "da-DK";
                case 11: return "el-GR";
                case 12: return "es-ES";
                case 13: return "fi-FI";
                default:
                    {
                        // Ids 0 and 14 to 255 land here. An Altum application gets en-US and any
                        // other application type gets en-GB.
                        return AppSettings.GetApplicationType.Equals(ApplicationType.Altum) ? "en-US" : "en-GB";
                    }
            }
        }

        /// <summary>
        /// Get current language
        /// </summary>
        public static byte Current
        {
            get
            {
                // The invariant culture has an empty Name, which GetLangId maps to 2.
                string currentCulture = Thread.CurrentThread.CurrentCulture.Name;
                return GetLangId(currentCulture);
            }
        }
    }
}
