/*
 * Process-wide static store of the active languages, filled through SetActiveLanguages and queried
 * by code, by default flag or by id. Each lookup scans the list with LINQ and returns the first
 * match, or the type's default when nothing matches. Until SetActiveLanguages has run, _languages
 * is null. In that state every lookup that scans the list throws ArgumentNullException, while
 * GetActiveLanguages wraps the null.
 */
using System.Collections.Generic;
using System.Linq;
using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;
using CustomerPanel.Data.Infrastructure.Languages.Concrete.Responses;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Infrastructure.Languages.Object;

namespace CustomerPanel.Data.Infrastructure.Languages.Concrete
{
    public static class ActiveLanguagesHolder
    {
        /// <summary>
        /// Replaced as a whole by each SetActiveLanguages call. The list reference from the
        /// response is stored as is.
        /// </summary>
        private static IList<LanguageObject> _languages;            

        public static void SetActiveLanguages(IGetActiveLanguagesResponse getActiveLanguagesResponse)
        {
			// A null response leaves an empty list rather than null, so later lookups return
			// defaults instead of throwing.
			if (ListDoesNotExist(getActiveLanguagesResponse))
            {
                CreateInstance();
                return;
            }

            _languages = getActiveLanguagesResponse.ActiveLanguages;
        }

        private static void CreateInstance()
        {
			_languages = new List<LanguageObject>();
        }

		private static bool ListDoesNotExist(IGetActiveLanguagesResponse getActiveLanguagesResponse)
        {
            return getActiveLanguagesResponse == null;
        }

        public static IGetActiveLanguagesResponse GetActiveLanguages()
        {
            return new GetActiveLanguagesResponse(_languages);
        }

		public static bool ContainsLanguageWithCode(string languageCode)
		{
			return _languages.Any(x => x.LanguageCode == languageCode);
        }		

		public static ApplicationLanguage GetLanguageIdByCode(string languageCode)
        {
            // With no match this yields default(ApplicationLanguage), which callers cannot tell
            // from a real id, so ContainsLanguageWithCode is checked first.
            return _languages.Where(x => x.LanguageCode == languageCode).Select(x => x.Id).FirstOrDefault();
        }

        public static ApplicationLanguage GetDefaultLanguage()
        {
            // If several languages are flagged as default, the first in list order wins. If none
            // is, the enum default is returned.
            return _languages.Where(x => x.IsDefault).Select(z => z.Id).FirstOrDefault();
        }

        public static int? GetErpLanguageIdByLanguageId(ApplicationLanguage applicationLanguage)
        {
            return _languages.Where(x => x.Id == applicationLanguage).Select(x => x.ErpId).FirstOrDefault();
        }

        public static int? GetErpIdFromDefaultLanguageId()
        {
            return _languages.Where(x => x.IsDefault).Select(z => z.ErpId).FirstOrDefault();
        }
    }
}
