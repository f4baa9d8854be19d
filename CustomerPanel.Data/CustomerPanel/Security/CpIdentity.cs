/*
 * Wraps an existing identity, forwarding its name, authentication type and authenticated flag, and
 * at construction looks the user up through the membership provider to copy customer, group and
 * contact ids.
 */
using System.Security.Principal;
using System.Web.Security;

namespace CustomerPanel.Security
{
    [System.Serializable]
    public class CpIdentity : IIdentity
    {
        public IIdentity Identity { get; set; }
        public int CustomerId { get; set; }
        public int ContactId { get; set; }
        public int CustomerGroupId { get; set; }

        public string Name
        {
            get { return Identity.Name; }
        }

        public string AuthenticationType
        {
            get { return Identity.AuthenticationType; }
        }

        public bool IsAuthenticated
        {
            get { return Identity.IsAuthenticated; }
        }

        public CpIdentity(IIdentity identity)
        {
            Identity = identity;

            // The cast throws if the provider returns a different MembershipUser type. A null user
            // leaves all three ids at 0.
            var user = (CpMembershipUser)Membership.GetUser(identity.Name);
            if (user != null)
            {
                CustomerId = user.CustomerId;
                CustomerGroupId = user.CustomerGroupId;
                if (user.ProviderUserKey != null)
                {
                    // CpMembershipUser passes contactId as the provider user key, so this unboxes
                    // it back to an int.
                    ContactId = (int)user.ProviderUserKey;
                }
            }
        }
    }
}
