/*
 * Exposes one asynchronous print call that returns a string for a document type and id.
 */
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Interfaces
{
    public interface IPrintRepository
    {
        /// <summary>
        /// documentMode and language both default to 0.
        /// </summary>
        Task<string> Print(int documentTypeId, int documentId, byte documentMode = 0, byte language = 0);
    }
}
