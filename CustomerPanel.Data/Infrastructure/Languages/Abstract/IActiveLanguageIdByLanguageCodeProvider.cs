/*
 * Resolves a language code to an application language; the nullable LanguageId in the response
 * allows for no match.
 */
namespace CustomerPanel.Data.Infrastructure.Languages.Abstract
{
    using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;

    public interface IActiveLanguageIdByLanguageCodeProvider
    {
        IActiveLanguageIdByLanguageCodeProvideResponse GetApplicationLanguageIdByCode(string languageCode);
    }
}
