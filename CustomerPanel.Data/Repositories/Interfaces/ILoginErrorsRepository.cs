/*
 * Records a login error asynchronously with its user, request, client and time details, and
 * returns an int.
 */
using System;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Interfaces
{
    public interface ILoginErrorsRepository
    {
        Task<int> LogError(string customerName, string contactName, string header, string stackTrace,
            string absolutePath, DateTime timeStamp, string ipAddress, string browser);
    }
}
