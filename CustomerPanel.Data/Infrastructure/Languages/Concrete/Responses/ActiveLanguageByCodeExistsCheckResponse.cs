/*
 * Immutable yes-or-no answer to whether an active language with a given code exists, fixed at
 * construction.
 */
using CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses;

namespace CustomerPanel.Data.Infrastructure.Languages.Concrete.Responses
{
	public class ActiveLanguageByCodeExistsCheckResponse : IActiveLanguageByCodeExistsCheckResponse
	{
		public bool Exists { get; }

		public ActiveLanguageByCodeExistsCheckResponse(bool exists)
		{
			Exists = exists;
		}
	}
}
