/*
 * Declares an empty class with no base type, members or behavior.
 */
using System.Web.Security;

namespace CustomerPanel.Security
{
    public class CpRoleProvider
    {
    }
}
