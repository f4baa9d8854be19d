/*
 * ASP.NET membership provider that supports only looking a user up by name and validating a
 * sign-in; every other member throws NotSupportedException. Both operations split the login name
 * with SecurityExtentions.GetCustomerAndUserNames and call IAccountRepository.VerifyUser
 * synchronously, treating a non-empty Set1 as success. GetUser caches the user it builds in
 * HttpRuntime.Cache for a configurable number of minutes.
 */
using System;
using System.Web;
using System.Web.Security;
using CustomerPanel.Data.Repositories.Interfaces;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.UI;
using CustomerPanel.Data.Security;

namespace CustomerPanel.Security
{
    public class CpMembershipProvider : MembershipProvider
    {
        public override string ApplicationName { get; set; }

        /// <summary>
        /// Minutes a looked-up user stays cached; 30 unless Initialize reads a valid
        /// cacheTimeoutInMinutes.
        /// </summary>
        private int _cacheTimeoutInMinutes = 30;

        public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
        {
            int val;
            // A missing or non-numeric setting keeps the default; the value is read before
            // base.Initialize receives the config.
            if (!string.IsNullOrEmpty(config["cacheTimeoutInMinutes"]) && Int32.TryParse(config["cacheTimeoutInMinutes"], out val))
            {
                _cacheTimeoutInMinutes = val;
            }
            base.Initialize(name, config);
        }

        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            throw new NotSupportedException();
        }

        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion,
            string newPasswordAnswer)
        {
            throw new NotSupportedException();
        }

        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion,
            string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            throw new NotSupportedException();
        }

        public override bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            throw new NotSupportedException();
        }

        public override bool EnablePasswordReset
        {
            get { throw new NotSupportedException(); }
        }

        public override bool EnablePasswordRetrieval
        {
            get { throw new NotSupportedException(); }
        }

        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        public override int GetNumberOfUsersOnline()
        {
            throw new NotSupportedException();
        }

        public override string GetPassword(string username, string answer)
        {
            throw new NotSupportedException();
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            // The key is per login name, so the same name returns the same cached CpMembershipUser
            // without a repository call until its absolute expiry.
            var cacheKey = $"UserData_{username}";
            if (HttpRuntime.Cache[cacheKey] != null)
            {
                return (CpMembershipUser)HttpRuntime.Cache[cacheKey];
            }

            // A name that cannot be split yields null before any repository call.
            var customerUser = SecurityExtentions.GetCustomerAndUserNames(username);
            if (customerUser == null)
            {
                return null;
            }

            // Task.Run moves the asynchronous call to a pool thread and .Result blocks for it,
            // because this override must return synchronously; the null password and group make
            // this a lookup only.
            var results = Task.Run(() => DependencyResolver.Current.GetService<IAccountRepository>().VerifyUser(
                customerUser.Item1, //CustomerName
                customerUser.Item2, //UserName
                null,
                null)).Result;

            CpMembershipUser membershipUser = null;
            if (results.Set1 != null && results.Set1.Count > 0)
            {
                dynamic account = results.Set1[0];

                var usernameParts = username.Split('|');
                // The group id comes from the third '|' part of the name and is -1 when there is
                // none: "c|u|5" gives 5 and "c|u" gives -1; a non-numeric third part makes
                // Convert.ToInt32 throw.
                var customerGroupId = -1;

                if (usernameParts.Length > 2)
                {
                    customerGroupId = Convert.ToInt32(usernameParts[2]);
                }

                // CustomerId and PersonNo come from the first row of Set1; the names come from the
                // split login name.
                membershipUser = new CpMembershipUser(account["CustomerId"], 
                    customerUser.Item1, 
                    account["PersonNo"], 
                    customerUser.Item2, 
                    customerGroupId);

                // Only found users are cached, so a name with no match is looked up again on every
                // call; the expiry is absolute, counted from insertion.
                HttpRuntime.Cache.Insert(cacheKey, membershipUser, null, DateTime.Now.AddMinutes(_cacheTimeoutInMinutes), System.Web.Caching.Cache.NoSlidingExpiration);
            }

            return membershipUser;
        }

        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
        {
            throw new NotSupportedException();
        }

        public override string GetUserNameByEmail(string email)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The password-policy properties throw too, so code reading them gets an exception instead
        /// of a value.
        /// </summary>
        public override int MaxInvalidPasswordAttempts
        {
            get { throw new NotSupportedException(); }
        }

        public override int MinRequiredNonAlphanumericCharacters
        {
            get { throw new NotSupportedException(); }
        }

        public override int MinRequiredPasswordLength
        {
            get { throw new NotSupportedException(); }
        }

        public override int PasswordAttemptWindow
        {
            get { throw new NotSupportedException(); }
        }

        public override MembershipPasswordFormat PasswordFormat
        {
            get { throw new NotSupportedException(); }
        }

        public override string PasswordStrengthRegularExpression
        {
            get { throw new NotSupportedException(); }
        }

        public override bool RequiresQuestionAndAnswer
        {
            get { throw new NotSupportedException(); }
        }

        public override bool RequiresUniqueEmail
        {
            get { throw new NotSupportedException(); }
        }

        public override string ResetPassword(string username, string answer)
        {
            throw new NotSupportedException();
        }

        public override bool UnlockUser(string userName)
        {
            throw new NotSupportedException();
        }

        public override void UpdateUser(MembershipUser user)
        {
            throw new NotSupportedException();
        }

        //When doing sign in
        public override bool ValidateUser(string username, string password)
        {
            // Returns true only when the name splits, a password is given and VerifyUser returns
            // at least one row for the customer, user, password and group.
            var customerUser = SecurityExtentions.GetCustomerAndUserNames(username);
            if (customerUser == null)
            {
                return false;
            }

            // VerifyUser without a password only looks the user up (GetUser), so it must not validate.
            if (password == null)
            {
                return false;
            }

            int? customerGroupId = null;
            // The group id is the split name's third part when present, and a non-numeric value
            // makes int.Parse throw. Unlike GetUser, this passes the group to VerifyUser, with
            // null meaning none.
            if (!string.IsNullOrEmpty(customerUser.Item3))
            {
                customerGroupId = int.Parse(customerUser.Item3);
            }

            var results = Task.Run(() => DependencyResolver.Current.GetService<IAccountRepository>().VerifyUser(
                customerUser.Item1, //CustomerName
                customerUser.Item2, //UserName
                password,
                customerGroupId)).Result;

            return results.Set1 != null && results.Set1.Count > 0;
        }
    }
}
