/*
 * Holds the resolved language as a nullable ApplicationLanguage, so the response can express that
 * no language was resolved.
 */
namespace CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses
{
    using CustomerPanel.Data.Infrastructure.Languages.Const;

    public interface IActiveLanguageIdByLanguageCodeProvideResponse
    {
        ApplicationLanguage? LanguageId { get; }
    }
}
