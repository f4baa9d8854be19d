/*
 * Adds no behaviour to the base login-errors repository; it only passes the connection manager it
 * receives on to the base constructor.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Repositories.Base;
using System.Data.SqlClient;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.XL
{
    public class LoginErrorsRepositoryXL : LoginErrorsRepositoryBase
    {
        public LoginErrorsRepositoryXL(ISqlConnectionManager manager) : base(manager)
        {
        }
    }
}
