/*
 * Extends MembershipUser with customer id, customer name, customer group id and contact id. The
 * contact id doubles as the provider user key, which CpIdentity reads back.
 */
using System;
using System.Web.Security;

namespace CustomerPanel.Security
{
    public class CpMembershipUser : MembershipUser
    {
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public int CustomerGroupId { get; set; }
        public int ContactId { get; private set; }

        /// <summary>
        /// The base gets a fixed provider name, empty email, question and comment, approved and
        /// unlocked flags, and the current time for every date.
        /// </summary>
        public CpMembershipUser(int customerId, string customerName, int contactId, string userName, int customerGroupId)
            : base("DefaultMembershipProvider", userName, contactId, string.Empty, string.Empty, string.Empty, true, false, DateTime.Now, DateTime.Now, DateTime.Now, DateTime.Now, DateTime.Now)
        {
            CustomerId = customerId;
            CustomerName = customerName;
            CustomerGroupId = customerGroupId;
            ContactId = contactId;
        }
    }
}
