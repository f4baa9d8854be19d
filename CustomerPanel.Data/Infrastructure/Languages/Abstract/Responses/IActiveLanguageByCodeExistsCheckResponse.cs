/*
 * Carries the single Exists answer of an active language code check.
 */
namespace CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses
{
    public interface IActiveLanguageByCodeExistsCheckResponse
    {
        bool Exists { get; }
    }
}
