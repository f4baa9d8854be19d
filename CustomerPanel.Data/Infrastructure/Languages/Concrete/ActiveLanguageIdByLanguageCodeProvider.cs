/*
 * Resolves a language code to its application language id through the static
 * ActiveLanguagesHolder. It returns an empty response when no active language has that code.
 */
using CustomerPanel.Data.Infrastructure.Languages.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;
using CustomerPanel.Data.Infrastructure.Languages.Concrete.Responses;

namespace CustomerPanel.Data.Infrastructure.Languages.Concrete
{
	public class ActiveLanguageIdByLanguageCodeProvider : IActiveLanguageIdByLanguageCodeProvider
	{
		public IActiveLanguageIdByLanguageCodeProvideResponse GetApplicationLanguageIdByCode(string languageCode)
		{			
			// The existence check comes first because GetLanguageIdByCode returns the enum default
			// on a miss instead of signalling it.
			if (!ActiveLanguagesHolder.ContainsLanguageWithCode(languageCode))
			{
				return new ActiveLanguageIdByLanguageCodeProvideResponse();
			}

			return new ActiveLanguageIdByLanguageCodeProvideResponse(ActiveLanguagesHolder.GetLanguageIdByCode(languageCode));
		}	
	}
}
