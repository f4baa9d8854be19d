/*
 * Asynchronously checks the failed-login counter for a customer and person, optionally scoped to a
 * company group that defaults to null.
 */
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Authentication.Response.Abstract;

namespace CustomerPanel.Security.Abstract
{
    public interface INumberOfFailedLoginChecker
    {
        Task<ICheckPasswordExistsAndCounterIsOverflowResponse> CounterIsOverflow(
            int customerId,
            int personId,
            int? companyGroupId = null);
    }
}
