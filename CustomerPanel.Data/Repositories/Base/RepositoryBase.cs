/*
 * Gives every repository a connection manager, stored by the constructor for subclasses to query
 * through.
 */
using CustomerPanel.Data.Helpers;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract class RepositoryBase
    {
        protected ISqlConnectionManager Manager { get; set; }

        protected RepositoryBase(ISqlConnectionManager manager)
        {
            Manager = manager;
        }
    }
}
