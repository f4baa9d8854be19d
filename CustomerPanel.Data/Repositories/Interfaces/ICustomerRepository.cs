/*
 * Reads customer data into Insight.Database Results: five result sets for header parameters, four
 * for customer details and one for contacts, all asynchronously.
 */
namespace CustomerPanel.Data.Repositories.Interfaces
{
    using System.Threading.Tasks;
    using Insight.Database;

    public interface ICustomerRepository
    {
        Task<Results<dynamic, dynamic, dynamic, dynamic, dynamic>> GetHeaderParameters(int customerId, int contactId);

        Task<Results<dynamic, dynamic, dynamic, dynamic>>
            GetCustomerDetails(byte languageId, int customerId, int contactId);

        Task<Results<dynamic>> GetCustomerContacts(byte languageId, int customerId);
    }
}
