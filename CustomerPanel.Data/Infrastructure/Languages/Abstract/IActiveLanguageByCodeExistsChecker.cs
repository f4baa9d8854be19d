/*
 * Answers whether an active language exists for a language code, returned as a response with one
 * Exists flag.
 */
namespace CustomerPanel.Data.Infrastructure.Languages.Abstract
{
    using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;

    public interface IActiveLanguageByCodeExistsChecker
    {
        IActiveLanguageByCodeExistsCheckResponse CheckActiveLanguageByCodeExist(string code);
    }
}
