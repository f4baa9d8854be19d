/*
 * Stores and checks customer-panel accounts against the Altum database, with every query made
 * through Manager.Connection and given the same trailing argument 600. The password-reset path
 * spans three methods. AddPasswordReminder generates a hash, stores the reminder, reads the
 * contact email and SMTP settings from two result sets, and mails a link carrying that hash.
 * GetPasswordReminder later looks the reminder up by that hash, and ChangePassword writes the new
 * encrypted password and logs action type 2. In VerifyUser and ChangePassword, the
 * AppSettings.IsNewUserVerification flag picks one of two families of password procedures.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.HashGenerator.Abstract;
using CustomerPanel.Data.Infrastructure.PasswordRemind.Abstract;
using CustomerPanel.Data.Infrastructure.PasswordRemind.Concrete;
using CustomerPanel.Data.Infrastructure.PasswordRemind.Const;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.Security;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Altum
{
    public class AccountRepositoryAltum : AccountRepositoryBase
    {
        #region Fields

        #region Private
        private ILoginErrorsRepository _loginErrorsRepository;
        #endregion

        #endregion

        #region Properties

        #region Private
        private ILoginErrorsRepository LoginErrorsRepository
        {
            get { return _loginErrorsRepository; }
        }
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize instance of AccountRepository.
        /// </summary>
        /// <param name="manager">Sql connection manager</param>
        /// <param name="hashGenerator">Hash generator</param>
        /// <param name="configurationProvider">Configuration provider</param>
        public AccountRepositoryAltum(ISqlConnectionManager manager, IHashGenerator hashGenerator, IConfigurationProvider configurationProvider) : base(manager, hashGenerator, configurationProvider)
        {
            // The login-errors repository is built on the same connection manager as this
            // repository, so both share one Manager.
            _loginErrorsRepository = new LoginErrorsRepositoryBase(manager);
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Verify user. If user exists will return true or false. If password is null, GetUser is called
        /// </summary>
        /// <param name="customerName">Customer name</param>
        /// <param name="userName">User name</param>
        /// <param name="password">Password. It is encrypted before authorization</param>
        public override async Task<Results<object, bool>> VerifyUser(string customerName, string userName, string password, int? customerGroupId = null)
        {
           // With a null password, the user lookup comes from GetUser and nothing is encrypted or
           // checked against a password.
           if (password == null)
                return await Manager.Connection.GetUser(customerName, userName, 600);

            // When the flag is true, the customer-panel password procedures are used; otherwise
            // the older VerifyUser procedure is used. The password is passed through
            // CryptoHelper.EncryptAndSave in both cases, so the database never receives the plain
            // text from this method.
            if (AppSettings.IsNewUserVerification)
            {
                // The group id is forwarded when present and null otherwise, so both branches
                // reach the same procedure.
                if (customerGroupId.HasValue)
                {
                    return await Manager.Connection.VerifyUserInCustomerPanelPassword(customerName, userName, CryptoHelper.EncryptAndSave(password), customerGroupId.Value, 600);
                }
                else
                {
                    return await Manager.Connection.VerifyUserInCustomerPanelPassword(customerName, userName, CryptoHelper.EncryptAndSave(password), null, 600);
                }
            }
            else
            {
                if (customerGroupId.HasValue)
                {
                    return await Manager.Connection.VerifyUser(customerName, userName, CryptoHelper.EncryptAndSave(password), customerGroupId.Value, 600);
                }
                else
                {
                   return await Manager.Connection.VerifyUser(customerName, userName, CryptoHelper.EncryptAndSave(password), null, 600);
                }
            }
        }

        /// <summary>
        /// Find companies accordingly to customer code
        /// </summary>
        /// <param name="customerCode">Customer code</param>
        /// <returns></returns>
        public override async Task<IEnumerable<object>> FindCompanies(string customerCode)
        {
            return await Manager.Connection.FindCompanies(customerCode, 600);
        }

        /// <summary>
        /// Initialize AltumApi for logging action
        /// </summary>
        /// <param name="culture">Culture</param>
        /// <param name="customerName">Customer name</param>
        /// <param name="contactName">Contact name</param>
        /// <param name="customerGroupId">Customer group id</param> 
        public override async Task InitializeAltumApi(CultureInfo culture, string customerName, string contactName, int? customerGroupId = null)
        {
            try
            {
                // If customerGroupId is null, .Value throws InvalidOperationException. The catch
                // below logs it and AltumApi is not initialized. The method still completes
                // without rethrowing, so callers cannot tell that initialization failed.
                AltumApi.InitializeAltumApi(await Manager.Connection.GetCompanyUnitId(customerGroupId.Value, 600), culture);
            }
            catch (Exception e)
            {
                Logger.Log(e, true);
            }
        }

        /// <summary>
        /// Get company's tin
        /// </summary>
        /// <param name="customerGroupId">Customer group id</param>
        public override async Task<string> GetCompanyTin(int customerGroupId)
        {
            return await Manager.Connection.GetCompanyTin(customerGroupId, 600);
        }

        /// <summary>
        /// Add password reminder
        /// </summary>
        /// <param name="customerCode">Customer code</param>
        /// <param name="contactCode">Contact code</param>
        /// <param name="urls">Array of urls: [0]-change password url, [1]-cancel change password url</param>
        /// <param name="customerGroupId">Customer group id</param> 
        public override async Task<IAddPasswordReminderResponse> AddPasswordReminder(string customerCode, string contactCode, string[] urls, int? customerGroupId)
        {
            try
            {
                // The hash comes from the customer and contact codes. The same value is stored
                // with the reminder and appended to the emailed link, and GetPasswordReminder
                // later looks the reminder up by it.
                string hash = _hashGenerator.GenerateHash(customerCode, contactCode);
                // The key joins the codes with "|": customer "C001" and contact "K17" give
                // "C001|K17", and group 5 extends it to "C001|K17|5".
                string customerAndGroupCode = customerCode + "|" + contactCode;
                if (customerGroupId.HasValue)
                {
                    customerAndGroupCode = string.Format("{0}|{1}", customerAndGroupCode, customerGroupId);
                }

                Results<dynamic, dynamic> results = await Manager.Connection.AddPasswordReminder(customerCode, contactCode, hash, customerAndGroupCode, customerGroupId, 600);

                // Set1 is expected to hold one row with the contact's Email. An empty Set1 makes
                // the index throw, which the catch turns into an Exception response. A null Email
                // becomes an empty string through Convert.ToString and yields EmailDoesNotExist
                // instead.
                var contactEmail = Convert.ToString(results.Set1[0].Email);
                if (String.IsNullOrWhiteSpace(contactEmail))
                {
                    Logger.Log("Email to remind password not found", true);
                    return new AddPasswordReminderResponse(AddPasswordReminderResponseEnum.EmailDoesNotExist);
                }

                // The hash is added as a query parameter, so "/Account/Change" becomes
                // "/Account/Change?hash=" followed by the hash. The result is written back into
                // the caller's array, so the caller sees the modified url after the call.
                string changePasswordUrl = string.Format(urls[0] + "?hash=" + hash);
                urls[0] = changePasswordUrl;

                string[] emails = { contactEmail };
                // Set2's first row supplies the SMTP settings. A missing row, or a null in any of
                // the cast bool or byte columns, throws and ends in the Exception response rather
                // than a partial send.
                EmailConfiguration emailConfiguration = new EmailConfiguration(results.Set2[0].ServerSMTP.ToString(), results.Set2[0].UserSMTP.ToString(), results.Set2[0].PasswordSMTP.ToString(), results.Set2[0].SenderAddressSMTP.ToString(), results.Set2[0].SenderNameSMTP.ToString(), results.Set2[0].ConfirmAddressSMTP.ToString(), results.Set2[0].PortSMTP.ToString(), (bool)results.Set2[0].AnonymousLoginSMTP, (byte)results.Set2[0].ProtocolSMTP, (bool)results.Set2[0].SendToCustomer, (bool)results.Set2[0].SendToContact, (bool)results.Set2[0].SendToSupervision, (bool)results.Set2[0].SendToCanvasser);

                // The mail receives the whole urls array, so the cancel url at index 1 goes out
                // unchanged alongside the hash-bearing change url.
                await new MailRepositoryBase().SendMail(emails, emailConfiguration, urls);

                return new AddPasswordReminderResponse(AddPasswordReminderResponseEnum.ReminderSuccessfullyAdded);
            }
            catch (Exception e)
            {
                // Every failure in the reminder flow is logged and reported as a response value,
                // so this method does not throw to its caller.
                Logger.Log(e, true);
                return new AddPasswordReminderResponse(AddPasswordReminderResponseEnum.Exception);
            }
        }
        /// <summary>
        /// Get password reminder
        /// </summary>
        /// <param name="hash">Hash</param>
        public override async Task<IPasswordReminder> GetPasswordReminder(string hash)
        {
            // The query result is passed straight to the extractor, which turns an empty set into
            // null.
            return ExtractPasswordreminderFromResults(await Manager.Connection.GetPasswordReminder(hash, 600));
        }

        /// <summary>
        /// Extract password reminder from results
        /// </summary>
        /// <param name="results">Results</param>
        private static IPasswordReminder ExtractPasswordreminderFromResults(Results<dynamic, dynamic> results)
        {
            // When no reminder matches the hash, the result is null rather than an exception, so
            // callers must check for null.
            if (results.Set1.Count == 0)
                return null;
            // The direct casts require these columns to be non-null and of the exact type; a
            // database null here throws.
            int id = (int)results.Set1[0].PR_Id;
            int contactId = (int)results.Set1[0].PR_ContactId;
            int customerId = (int)results.Set1[0].PR_CustomerId;
            DateTime date = (DateTime)results.Set1[0].PR_Date;
            string email = (string)results.Set1[0].PR_Email;
            int? customerGroupId = null; int customerGroupTempInt;
            // The group id may be absent. A null or DBNull value converts to an empty string,
            // TryParse fails, and customerGroupId stays null. A stored 7 becomes 7.
            if (Int32.TryParse(Convert.ToString(results.Set1[0].PR_CustomerGroupId), out customerGroupTempInt))
                customerGroupId = customerGroupTempInt;
            string hash = (string)results.Set1[0].PR_Hash;
            string name = (string)results.Set1[0].PR_Name;

            return new PasswordReminder(id, contactId, customerId, date, email, customerGroupId, hash, name);
        }

        /// <summary>
        /// Change contact's password
        /// </summary>
        /// <param name="customerId">Customer id</param>
        /// <param name="contactId">Contact id</param>
        /// <param name="password">Not hashed password</param>
        /// <param name="identityName">Identity name for logging</param>
        /// <param name="ipAddress">IP address for logging</param>
        /// <param name="customerGroupId">Customer group id</param> 
        public override async Task<bool> ChangePassword(int customerId, int contactId, string password, string identityName, string ipAddress, int? customerGroupId)
        {
            // The new password is encrypted once here and the same value is sent to whichever
            // update procedure the flag selects.
            string passwordHash = CryptoHelper.EncryptAndSave(password);

            bool result = false;
            if (AppSettings.IsNewUserVerification)
            {
                result = await Manager.Connection.UpdatePasswordInCustomerPanel(customerId, contactId, passwordHash, customerGroupId, 600);
            }
            else
            {
                result = await Manager.Connection.UpdatePassword(customerId, contactId, passwordHash, customerGroupId, 600);
            }

            // The change is logged with action type 2 only when the update reports success. On
            // failure only an error message is logged, and false is returned to the caller.
            if (result)
                await Manager.Connection.LogUser(customerId, contactId, identityName, ipAddress, 2, customerGroupId, 600);
            else
                Logger.Log("Change password error", true);

            return result;
        }

        /// <summary>
        /// Get default language
        /// </summary>
        /// <param name="customerGroupId">Customer group id</param> 
        public override async Task<string> GetDefaultLanguage(int? customerGroupId)
        {
            // The database returns a numeric language code, which is mapped below to a culture
            // name.
            int dbDefaultLanguage = await Manager.Connection.GetDefaultLanguage(customerGroupId, 600);

            // "en-US" is the fallback, so any code outside the four listed cases yields English;
            // for example, 3 gives "en-US".
            string selectedCultureName = "en-US";
            switch (dbDefaultLanguage)
            {
                case 1: selectedCultureName = "pl-PL"; break;
                case 2: selectedCultureName = "en-US"; break;
                case 4: selectedCultureName = "de-DE"; break;
                case 6: selectedCultureName = "fr-FR"; break;
            }

            return selectedCultureName;
        }


        /// <summary>
        /// Log user
        /// </summary>
        /// <param name="ipAddress">IP address</param>
        /// <param name="type">
        /// Log action type:
        /// <para>1 - Logging in LALV</para>
        /// <para>2 - Changing password LALZ</para>
        /// </param>
        public override async Task LogUser(string ipAddress, Int16 type)
        {
            // The customer, contact, name and group id all come from the current identity, so this
            // method needs a signed-in identity to exist before it is called.
            CpIdentity identity = IdentityService.GetIdentity();
            await Manager.Connection.LogUser(identity.CustomerId, identity.ContactId, identity.Name, ipAddress, type, identity.CustomerGroupId, 600);
        }

        #endregion

        #endregion
    }
}
