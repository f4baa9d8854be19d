/*
 * Result of looking up a language by code. LanguageId holds the language found, or null when the
 * parameterless constructor was used to report a miss.
 */
using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;
using CustomerPanel.Data.Infrastructure.Languages.Const;

namespace CustomerPanel.Data.Infrastructure.Languages.Concrete.Responses
{
	public class ActiveLanguageIdByLanguageCodeProvideResponse : IActiveLanguageIdByLanguageCodeProvideResponse
	{
		/// <summary>
		/// Nullable so that a miss can be told apart from the enum's default value.
		/// </summary>
		private readonly ApplicationLanguage? _applicationLanguage;

		public ActiveLanguageIdByLanguageCodeProvideResponse()
		{
			_applicationLanguage = null;
		}

		public ActiveLanguageIdByLanguageCodeProvideResponse(ApplicationLanguage applicationLanguage)
		{
			_applicationLanguage = applicationLanguage;
		}

        public ApplicationLanguage? LanguageId
		{
			get { return _applicationLanguage; }
		}
	}
}
