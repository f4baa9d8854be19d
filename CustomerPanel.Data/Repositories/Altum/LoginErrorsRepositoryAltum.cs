/*
 * A login-errors repository variant that adds nothing to its base class; its constructor only
 * forwards the connection manager.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Repositories.Base;

namespace CustomerPanel.Data.Repositories.Altum
{
    public class LoginErrorsRepositoryAltum : LoginErrorsRepositoryBase
    {
        public LoginErrorsRepositoryAltum(ISqlConnectionManager manager) : base(manager) { }
    }
}
