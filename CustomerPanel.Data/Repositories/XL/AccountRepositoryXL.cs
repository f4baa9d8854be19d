/*
 * An account repository that adds nothing of its own. It hands the SQL connection manager, hash
 * generator and configuration provider to AccountRepositoryBase and inherits all its behaviour.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.HashGenerator.Abstract;
using CustomerPanel.Data.Repositories.Base;

namespace CustomerPanel.Data.Repositories.XL
{
    public class AccountRepositoryXL : AccountRepositoryBase
    {
        public AccountRepositoryXL(
            ISqlConnectionManager manager,
            IHashGenerator hashGenerator,
            IConfigurationProvider configurationProvider)
            : base(manager, hashGenerator, configurationProvider)
        {
        }
    }
}
