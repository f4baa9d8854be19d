/*
 * Wraps a list of language objects. The reference is stored as given, so the holder and any other
 * reader share the same list instance.
 */
using System.Collections.Generic;
using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;
using CustomerPanel.Data.Infrastructure.Languages.Object;

namespace CustomerPanel.Data.Infrastructure.Languages.Concrete.Responses
{
	internal class GetActiveLanguagesResponse : IGetActiveLanguagesResponse
	{
        public GetActiveLanguagesResponse(IList<LanguageObject> activeLanguages)
        {
            ActiveLanguages = activeLanguages;
        }
        public IList<LanguageObject> ActiveLanguages { get; }		
	}
}
