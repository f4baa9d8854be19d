/*
 * Decides whether a contact's failed-login counter has passed the configured limit, reading the
 * counter from IAccountRepository and the limit from IApplicationConfigurationProvider.
 */
using CustomerPanel.Data.Infrastructure.Authentication.Response.Abstract;
using CustomerPanel.Data.Infrastructure.Authentication.Response.Concrete;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Infrastructure.Configuration.Abstract;
using CustomerPanel.Security.Abstract;
using System.Threading.Tasks;

namespace CustomerPanel.Security.Concrete
{
    public class NumberOfFailedLoginChecker : INumberOfFailedLoginChecker
    {
        private readonly IAccountRepository _accountRepository;
        private readonly IApplicationConfigurationProvider _applicationConfigurationProvider;

        public NumberOfFailedLoginChecker(IAccountRepository accountRepository, IApplicationConfigurationProvider applicationConfigurationProvider)
        {
            _accountRepository = accountRepository;
            _applicationConfigurationProvider = applicationConfigurationProvider;
        }

        /// <summary>
        /// A null counter returns the parameterless response; otherwise overflow is true only when
        /// the count is strictly above the limit, so with a limit of 3 a count of 3 passes and 4
        /// overflows. companyGroupId reaches the repository unchanged, as null when omitted.
        /// </summary>
        public async Task<ICheckPasswordExistsAndCounterIsOverflowResponse> CounterIsOverflow(int customerId, int contactId, int? companyGroupId = null)
        {
            //--counterExists
            var numberOfFailedLogins = await _accountRepository.GetCounterOfFailedLogins(customerId, contactId, companyGroupId);
            if (NumberOfFailedLoginsNotExists(numberOfFailedLogins))
            {
                return new CheckPasswordExistsAndCounterIsOverflowResponse();
            }

            var numberOfAcceptaleFailedLogin = _applicationConfigurationProvider.GetNumberOfAcceptableIncorrectLogin();
            var passwordErrorCounterIsOverflow = numberOfFailedLogins > numberOfAcceptaleFailedLogin;
            return new CheckPasswordExistsAndCounterIsOverflowResponse(passwordErrorCounterIsOverflow);
        }

        /// <summary>
        /// A null count from the repository means no counter exists.
        /// </summary>
        private static bool NumberOfFailedLoginsNotExists(int? numberOfFailedLogins)
        {
            return !numberOfFailedLogins.HasValue;
        }
    }
}
