/*
 * Holds translations as a string-to-string dictionary plus a Found flag for the lookup.
 */
namespace CustomerPanel.Data.Infrastructure.Languages.Abstract.Responses
{
    using System.Collections.Generic;

    public interface IGetTranslationsResponse
    {
        IDictionary<string, string> Translations { get; }
        bool Found { get; }
    }
}
