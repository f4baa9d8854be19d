using System;

namespace CustomerPanel.Security
{
    public static class SecurityExtentions
    {
        public static string GetUserFullName(string customerName, string userName, string companyGroupId = null)
        {
            if (!string.IsNullOrEmpty(companyGroupId))
            {
                return customerName + "|" + userName + "|" + companyGroupId;
            }

            return customerName + "|" + userName;
        }

        public static Tuple<string, string, string> GetCustomerAndUserNames(string userFullName)
        {
            var customerUserName = userFullName.Split('|');
            if (customerUserName.Length == 2)
            {
                return new Tuple<string, string, string>(customerUserName[0], customerUserName[1], null);
            }
            if (customerUserName.Length == 3)
            {
                return new Tuple<string, string, string>(customerUserName[0], customerUserName[1], customerUserName[2]);
            }

            return null;
        }
    }
}
