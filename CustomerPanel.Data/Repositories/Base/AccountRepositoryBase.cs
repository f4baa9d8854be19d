/*
 * Handles account data for the customer panel: login verification, password reminders, password
 * changes, user activity logging and failed-login counters, each through a call on
 * Manager.Connection. AppSettings.IsNewUserVerification picks one of two back-end paths for both
 * verifying and changing passwords; on the new path the password goes through
 * CryptoHelper.EncryptAndSave first. Password reminders form a flow keyed by a hash:
 * AddPasswordReminder stores the hash and mails a link carrying it, GetPasswordReminder looks the
 * record up by that hash, and DeletePasswordReminder removes it.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.HashGenerator.Abstract;
using CustomerPanel.Data.Infrastructure.Logging.Const;
using CustomerPanel.Data.Infrastructure.PasswordRemind.Abstract;
using CustomerPanel.Data.Infrastructure.PasswordRemind.Const;
using CustomerPanel.Data.Infrastructure.PasswordRemind.Concrete;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Base
{
    public class AccountRepositoryBase : RepositoryBase, IAccountRepository
    {
        /// <summary>
        /// Used only by AddPasswordReminder to build the reminder token from the customer and
        /// contact codes.
        /// </summary>
        protected readonly IHashGenerator _hashGenerator;
        /// <summary>
        /// Supplies the email configuration for the reminder mail.
        /// </summary>
        protected readonly IConfigurationProvider _configurationProvider;

        public AccountRepositoryBase(ISqlConnectionManager manager, IHashGenerator hashGenerator, IConfigurationProvider configurationProvider) : base(manager)
        {
            _hashGenerator = hashGenerator;
            _configurationProvider = configurationProvider;
        }

        /// <summary>
        /// On the new path the password is encrypted before the call, and a null password is passed
        /// on as null; on the old path the plain password is passed on. customerGroupId is not
        /// used.
        /// </summary>
        public virtual async Task<Results<object, bool>> VerifyUser(string customerName, string userName, string password, int? customerGroupId = null)
        {
            if (AppSettings.IsNewUserVerification)
            {
                return await Manager.Connection.VerifyUserInCustomerPanelPassword(customerName, userName, password == null ? null as string : CryptoHelper.EncryptAndSave(password));
            }
            else
            {
                return await Manager.Connection.VerifyUser(customerName, userName, password);
            }
        }

        public virtual async Task<IEnumerable<object>> FindCompanies(string customerCode)
        {
            return null;
        }

        public virtual async Task InitializeAltumApi(CultureInfo culture, string customerName, string contactName, int? customerGroupId = null)
        {
        }

        public virtual async Task<string> GetCompanyTin(int customerGroupId)
        {
            return null;
        }

        public virtual async Task<IAddPasswordReminderResponse> AddPasswordReminder(string customerCode, string contactCode, string[] urls, int? customerGroupId)
        {
            try
            {
                // The hash becomes the reminder token, while hashContent records what it stands
                // for, e.g. "C01|K7" or "C01|K7|3" when customerGroupId is 3.
                var hash = _hashGenerator.GenerateHash(customerCode, contactCode);
                var hashContent = $"{customerCode}|{contactCode}";

                if (customerGroupId.HasValue)
                {
                    hashContent = $"{hashContent}|{customerGroupId}";
                }
                
                // The email is read from the first row of the first result set; Convert.ToString
                // turns a null value into an empty string, which the next check treats as a
                // missing email.
                var customerEmail = Convert.ToString((await Manager.Connection.AddPasswordReminder(customerCode, contactCode, hash, hashContent)).Set1[0]["Email"]);

                if (string.IsNullOrEmpty(customerEmail))
                {
                    Logger.Log("Email to remind password not found", true);
                    return new AddPasswordReminderResponse(AddPasswordReminderResponseEnum.EmailDoesNotExist);
                }

                // dodawanie hash do adresu url
                urls[0] = string.Format(urls[0]+$"?hash={hash}");

                // Every url is passed to the mail, but only the first carries the hash, e.g.
                // "/reset" becomes "/reset?hash=abc".
                await new MailRepositoryBase().SendMail(new string[] { customerEmail }, _configurationProvider.GetEmailConfiguration(), urls);

                return new AddPasswordReminderResponse(AddPasswordReminderResponseEnum.ReminderSuccessfullyAdded);
            }
            catch (Exception ex)
            {
                // Any failure, including an empty result set at the email lookup, is logged and
                // returned as an Exception response instead of being thrown.
                Logger.Log(ex, true);
                return new AddPasswordReminderResponse(AddPasswordReminderResponseEnum.Exception);
            }
        }

        public virtual async Task<IPasswordReminder> GetPasswordReminder(string hash)
        {
            // Returns null when no reminder matches the hash.
            return ExtractPasswordReminderFromResults(await Manager.Connection.GetPasswordReminder(hash));
        }

        /// <summary>
        /// Only the first row is read; each cast throws if its column holds a database null or a
        /// different type.
        /// </summary>
        private static IPasswordReminder ExtractPasswordReminderFromResults(Results<dynamic, dynamic> results)
        {
            if(results.Set1.Count == 0)
            {
                return null;
            }

            return new PasswordReminder(
                (int)results.Set1[0]["PSR_Id"],
                (int)results.Set1[0]["PSR_ContactId"],
                (int)results.Set1[0]["PSR_CustomerId"],
                (DateTime)results.Set1[0]["PSR_IssueDate"],
                (string)results.Set1[0]["PSR_Email"],
                (string)results.Set1[0]["PSR_Hash"],
                (string)results.Set1[0]["PSR_Name"]);
        }

        /// <summary>
        /// The new path stores the encrypted form, while the old path sends the plain password in
        /// upper case, so the two paths do not store the same value. A ChangePassword log entry is
        /// written only when the update reports success.
        /// </summary>
        public virtual async Task<bool> ChangePassword(int customerId, int contactId, string password, string identityName, string ipAddress, int? customerGroupId)
        {
            var passwordEncrypted = CryptoHelper.EncryptAndSave(password);
            bool result = false;

            if (AppSettings.IsNewUserVerification)
            {
                result = await Manager.Connection.UpdatePasswordInCustomerPanel(customerId, contactId, passwordEncrypted, customerGroupId);
            }
            else
            {
                result = await Manager.Connection.UpdatePassword(customerId, contactId, password.ToUpper(), customerGroupId);
            }

            if (result)
            {
                await Manager.Connection.LogUser(customerId, contactId, identityName, ipAddress, (short)LogType.ChangePassword);
            }
            else
            {
                Logger.Log("Change password error", true);
            }

            return result;
        }

        public virtual async Task<string> GetDefaultLanguage(int? customerGroupId)
        {
            // customerGroupId is not used; the value of ConfigurationParameters.DefaultLanguage is
            // placed directly into the SQL text as the argument of the configuration function.
            return await Manager.Connection.ExecuteScalarSqlAsync<string>("select CustomerPanel.GetConfigurationParameter(" + ConfigurationParameters.DefaultLanguage + ");");
        }

        public virtual async Task LogUser(string ipAddress, short type)
        {
            // The identity comes from IdentityService instead of parameters, so a current user
            // must exist when this is called.
            var currentUser = IdentityService.GetIdentity();
            await Manager.Connection.LogUser(currentUser.CustomerId, currentUser.ContactId, currentUser.Name, ipAddress, type);
        }

        public async Task DeletePasswordReminder(string hash, int? customerId, int? contactId, int? companyGroupId)
        {
            await Manager.Connection.DeletePasswordReminder(hash, customerId, contactId, companyGroupId);
        }

        /// <summary>
        /// May return null, which the caller must handle separately from a count of zero.
        /// </summary>
        public async Task<int?> GetCounterOfFailedLogins(int customerId, int contactId, int? companyGroupId)
        {
            return await Manager.Connection.GetCounterOfFailedLogins(customerId, contactId, companyGroupId);
        }

        public async Task IncreaseCounterOfFailedLogins(int customerId, int contactId, int? companyGroupId)
        {
            await Manager.Connection.IncreaseCounterOfFailedLogins(customerId, contactId, companyGroupId);
        }

        public async Task ResetCounterOfFailedLogins(int customerId, int contactId, int? companyGroupId)
        {
            await Manager.Connection.ResetCounterOfFailedLogins(customerId, contactId, companyGroupId);
        }
    }
}
