/*
 * Looks up the resource strings for one application language through the resources repository. It
 * wraps them in a translations response, and uses the parameterless response when the repository
 * returns nothing usable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Languages.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;
using CustomerPanel.Data.Infrastructure.Languages.Concrete.Responses;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Interfaces;

namespace CustomerPanel.Data.Infrastructure.Languages.Concrete
{
	public class ApplicationTranslationsProvider : IApplicationTranslationsProvider
	{
        private readonly IResourcesRepository _resourcesRepository;

        public ApplicationTranslationsProvider(IResourcesRepository resourcesRepository)
        {
            _resourcesRepository = resourcesRepository;
        }

		/// <summary>
		/// Callers get Found = false both for an empty dictionary and for a null one.
		/// </summary>
		public async Task<IGetTranslationsResponse> GetTranslationsByLanguageId(ApplicationLanguage language)
		{
			var translations = await _resourcesRepository.GetResourcesByLanguageId(language);

			if (IsDictionaryEmpty(translations))
			{
				return new GetTranslationsResponse();
			}

			// Only a dictionary with at least one entry reaches this constructor.
			return new GetTranslationsResponse(translations);
		}

		private static bool IsDictionaryEmpty(Dictionary<string, string> dictionary)
		{
			// The null test comes first, so Count is never read on a null dictionary.
			return dictionary == null || dictionary.Count == 0;
		}
	}
}
