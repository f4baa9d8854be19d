/*
 * Writes a login error record through the shared connection and returns the integer that the
 * AddErrorMessage call yields.
 */
using System;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Repositories.Interfaces;

namespace CustomerPanel.Data.Repositories.Base
{
    public class LoginErrorsRepositoryBase : RepositoryBase, ILoginErrorsRepository
    {
        public LoginErrorsRepositoryBase(ISqlConnectionManager manager) : base(manager)
        {
        }

        public virtual async Task<int> LogError(string customerName, string contactName, string header, string stackTrace, string absolutePath, DateTime timeStamp, string ipAddress, string browser)
        {
            // The stored time is DateTime.Now taken at the moment of this call, and the command
            // timeout is fixed at 600.
            return await Manager.Connection.AddErrorMessage(customerName, contactName, header, stackTrace, absolutePath, DateTime.Now, ipAddress, browser, 600);
        }

    }
}
