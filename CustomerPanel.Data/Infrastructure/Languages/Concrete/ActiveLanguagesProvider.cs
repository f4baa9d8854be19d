/*
 * Fetches the active languages from the languages repository and wraps the returned list in a
 * response, which the holder filler stores.
 */
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Languages.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;
using CustomerPanel.Data.Infrastructure.Languages.Concrete.Responses;
using CustomerPanel.Data.Repositories.Interfaces;

namespace CustomerPanel.Data.Infrastructure.Languages.Concrete
{
    public class ActiveLanguagesProvider : IActiveLanguagesProvider
    {
        private readonly ILanguagesRepository _languagesRepository;

        public ActiveLanguagesProvider(ILanguagesRepository languagesRepository)
        {
            _languagesRepository = languagesRepository;
        }

        public async Task<IGetActiveLanguagesResponse> GetActiveLanguages()
        {
            // The repository call is awaited before wrapping, so the response holds the loaded
            // list rather than a task. The value 600 is passed to the repository unchanged.
            return new GetActiveLanguagesResponse(await _languagesRepository.GetActiveLanguages(600));
		}		       
    }
}
