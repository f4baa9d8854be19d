/*
 * Returns the current request's CpIdentity when the request user is a CpPrincipal, and null
 * otherwise.
 */
using System.Web;
using CustomerPanel.Security;

namespace CustomerPanel.Data.Security
{
    public static class IdentityService
    {
        public static CpIdentity GetIdentity()
        {
            var principal = HttpContext.Current.User as CpPrincipal;
            if (principal != null)
            {
                // Throws if that principal holds a non-CpIdentity.
                return principal.CpIdentity;
            }

            return null;
        }
    }
}
