/*
 * Loads the active languages asynchronously from the provider and stores them in the static
 * ActiveLanguagesHolder. This must complete before the holder's lookups are used, because until
 * then its list is null.
 */
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Languages.Abstract;

namespace CustomerPanel.Data.Infrastructure.Languages.Concrete
{
    public class ActiveLanguageHolderFiller : IActiveLanguageHolderFiller
    {
        private readonly IActiveLanguagesProvider _activeLanguagesProvider;

        public ActiveLanguageHolderFiller(IActiveLanguagesProvider activeLanguagesProvider)
        {
            _activeLanguagesProvider = activeLanguagesProvider;
        }

        public async Task FillActiveLanguageHolder()
        {
            ActiveLanguagesHolder.SetActiveLanguages(await _activeLanguagesProvider.GetActiveLanguages());
        }
    }
}
