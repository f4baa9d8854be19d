/*
 * Exposes one asynchronous lookup that returns the active languages as a list of LanguageObject.
 */
using CustomerPanel.Data.Infrastructure.Languages.Object;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace CustomerPanel.Data.Repositories.Interfaces
{
    public interface ILanguagesRepository
    {
        /// <summary>
        /// commandTimeout defaults to 600 and may also be passed as null.
        /// </summary>
        Task<IList<LanguageObject>> GetActiveLanguages(int? commandTimeout = 600);
    }
}
