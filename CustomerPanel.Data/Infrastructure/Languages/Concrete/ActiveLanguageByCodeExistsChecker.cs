/*
 * Answers whether a language code belongs to the active languages by asking the shared
 * ActiveLanguagesHolder, then wraps that yes/no answer in a response object for the caller.
 */
using CustomerPanel.Data.Infrastructure.Languages.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;
using CustomerPanel.Data.Infrastructure.Languages.Concrete.Responses;

namespace CustomerPanel.Data.Infrastructure.Languages.Concrete
{
    public class ActiveLanguageByCodeExistsChecker : IActiveLanguageByCodeExistsChecker
    {
        public IActiveLanguageByCodeExistsCheckResponse CheckActiveLanguageByCodeExist(string code)
        {
            return new ActiveLanguageByCodeExistsCheckResponse
            (
                ActiveLanguagesHolder.ContainsLanguageWithCode(code)
            );
        }
    }
}
