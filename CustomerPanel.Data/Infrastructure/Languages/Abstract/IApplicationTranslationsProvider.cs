/*
 * Loads the translations for one application language asynchronously, as a string-to-string
 * dictionary with a Found flag.
 */
namespace CustomerPanel.Data.Infrastructure.Languages.Abstract
{
    using System.Threading.Tasks;
    using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;
    using CustomerPanel.Data.Infrastructure.Languages.Const;

    public interface IApplicationTranslationsProvider
    {
        Task<IGetTranslationsResponse> GetTranslationsByLanguageId(ApplicationLanguage language);
    }
}
