/*
 * Declares a parameters repository that adds no members of its own and inherits all behavior from
 * ParametersRepositoryBase.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Repositories.Base;

namespace CustomerPanel.Data.Repositories.XL
{
    public class ParametersRepositoryXL : ParametersRepositoryBase
    {
        /// <summary>
        /// The connection manager goes straight to the base constructor, and nothing else is set up
        /// here.
        /// </summary>
        public ParametersRepositoryXL(ISqlConnectionManager manager) : base(manager) 
        {
        }
    }
}
