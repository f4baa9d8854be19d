/*
 * Fetches the active languages asynchronously, wrapped in a response that holds a list of language
 * objects.
 */
namespace CustomerPanel.Data.Infrastructure.Languages.Abstract
{
    using System.Threading.Tasks;
    using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;

    public interface IActiveLanguagesProvider
    {
        Task<IGetActiveLanguagesResponse> GetActiveLanguages();
    }
}
