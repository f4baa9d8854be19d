/*
 * A principal that holds any identity. IsInRole ignores the role name and is true only when the
 * identity is a CpIdentity.
 */
using System.Security.Principal;

namespace CustomerPanel.Security
{
    [System.Serializable]
    public class CpPrincipal : IPrincipal
    {
        public bool IsInRole(string role)
        {
            return Identity is CpIdentity;
        }

        public IIdentity Identity { get; private set; }

        public CpIdentity CpIdentity
        {
            // Throws InvalidCastException when a non-CpIdentity was passed to the constructor.
            get { return (CpIdentity)Identity; }
            set { Identity = value; }
        }

        public CpPrincipal(IIdentity identity)
        {
            Identity = identity;
        }
    }
}
