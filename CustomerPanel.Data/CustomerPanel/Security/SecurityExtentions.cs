/*
 * Joins customer name, user name and an optional group id into one pipe-separated string, and
 * splits such a string back into a three-part tuple.
 */
using System;

namespace CustomerPanel.Security
{
    public static class SecurityExtentions
    {
        public static string GetUserFullName(string customerName, string userName, string companyGroupId = null)
        {
            // A null or empty group id leaves out the third segment, so splitting it later yields
            // null there.
            if (!string.IsNullOrEmpty(companyGroupId))
            {
                return customerName + "|" + userName + "|" + companyGroupId;
            }

            return customerName + "|" + userName;
        }

        public static Tuple<string, string, string> GetCustomerAndUserNames(string userFullName)
        {
            var nameParts = userFullName.Split('|');
            // Example: "c|u" gives (c, u, null) and "c|u|5" gives (c, u, "5"). Any other part
            // count, including one caused by a '|' inside a name, returns null.
            if (nameParts.Length == 2)
            {
                return new Tuple<string, string, string>(nameParts[0], nameParts[1], null);
            }
            if (nameParts.Length == 3)
            {
                return new Tuple<string, string, string>(nameParts[0], nameParts[1], nameParts[2]);
            }

            return null;
        }
    }
}
