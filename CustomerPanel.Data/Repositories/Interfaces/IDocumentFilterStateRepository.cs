/*
 * Loads, asynchronously, the filter states for a common DocumentTypeId as a list of id and
 * resource key pairs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.DocumentFilterState.Abstract;
using CustomerPanel.Data.Infrastructure.Documents.Const.Common;

namespace CustomerPanel.Data.Repositories.Interfaces
{
    public interface IDocumentFilterStateRepository
    {
        Task<IList<IDocumentFilterState>> GetDocumentFilterStates(DocumentTypeId documentTypeId);
    }
}
