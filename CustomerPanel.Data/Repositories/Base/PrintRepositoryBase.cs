/*
 * Base for repositories that print a document, identified by type and id, to a string; subclasses
 * implement printing and configuration using the stored configuration provider.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Repositories.Interfaces;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract class PrintRepositoryBase : RepositoryBase, IPrintRepository
    {
        protected readonly IConfigurationProvider _configurationProvider;

        /// <summary>
        /// documentMode and language default to 0 when the caller leaves them out.
        /// </summary>
        public abstract Task<string> Print(int documentTypeId, int documentId, byte documentMode = 0, byte language = 0);

        protected abstract Task<IReadOnlyDictionary<string, object>> GetConfiguration();

        public PrintRepositoryBase(ISqlConnectionManager manager, IConfigurationProvider configurationProvider) : base(manager)
        {
            _configurationProvider = configurationProvider;
        }
    }
}
