/*
 * Inherits all behaviour from the mail repository base, and its constructor takes no connection
 * manager.
 */
using CustomerPanel.Data.Repositories.Base;
using System.Data.SqlClient;
using Insight.Database;
using System.Net.Mail;

namespace CustomerPanel.Data.Repositories.XL
{
    public class MailRepositoryXL : MailRepositoryBase
    {
        public MailRepositoryXL() : base() { }
    }
}
