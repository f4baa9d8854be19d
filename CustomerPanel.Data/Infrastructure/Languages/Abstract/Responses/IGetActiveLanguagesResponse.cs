/*
 * Wraps the active languages as a mutable list of LanguageObject entries.
 */
namespace CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses
{
    using System.Collections.Generic;
    using CustomerPanel.Data.Infrastructure.Languages.Object;

    public interface IGetActiveLanguagesResponse
    {
        IList<LanguageObject> ActiveLanguages { get; }
    }
}
