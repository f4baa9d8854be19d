// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the CustomerPanel stored procedures and
// scalar functions. Each public method is the procedure of the same name; its parameters are bound by name from the
// command's parameters. Answers are computed from the parameters and the tables of ErpData; procedures that write
// (reminders, counters, passwords, logs) change those tables. Callers hold ErpData.SyncRoot.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CustomerPanel.Data.Helpers;

namespace ErpDatabase
{
    public partial class ErpProcedures
    {
        private readonly ErpData _data;

        public ErpProcedures(ErpData data)
        {
            _data = data;
        }

        #region Scalar functions

        /// <summary>CustomerPanel.GetResource(@languageId, @key): the text of a key in a language, or null.</summary>
        public string GetResource(int languageId, string key)
        {
            return _data.Table("resources")
                .Where(r => Int(r["LanguageId"]) == languageId && Same(r["Key"], key))
                .Select(r => (string)r["Value"]).FirstOrDefault();
        }

        /// <summary>CustomerPanel.GetConfigurationParameter(@id): the value of a configuration parameter, or null.</summary>
        public string GetConfigurationParameter(int id)
        {
            return _data.Table("configurationParameters")
                .Where(r => Int(r["Id"]) == id)
                .Select(r => r["Value"] == null ? null : Convert.ToString(r["Value"])).FirstOrDefault();
        }

        #endregion

        #region Account

        public ErpResult VerifyUser(string customerName, string userName, string password, int? customerGroupId)
        {
            return UserResult(customerName, userName, customerGroupId, contact => password == null || PasswordMatches(contact[IsAltum ? "PasswordEncrypted" : "Password"] as string, password, IsAltum));
        }

        public ErpResult VerifyUserInCustomerPanelPassword(string customerName, string userName, string password, int? customerGroupId)
        {
            return UserResult(customerName, userName, customerGroupId, contact => password == null || PasswordMatches(contact["PanelPassword"] as string, password, true));
        }

        public ErpResult GetUser(string customerName, string userName)
        {
            return UserResult(customerName, userName, null, contact => true);
        }

        public string GetCompanyTin(int customerGroupId)
        {
            return Companies().Where(c => Int(c["GROUPID"]) == customerGroupId).Select(c => (string)c["TIN"]).FirstOrDefault();
        }

        public int GetCompanyUnitId(int customerGroupId)
        {
            return Companies().Where(c => Int(c["GROUPID"]) == customerGroupId).Select(c => Int(c["COMPANYUNITID"])).FirstOrDefault();
        }

        /// <summary>The companies (groups) in which a customer of this code exists.</summary>
        public ErpResult FindCompanies(string customerCode)
        {
            var groups = Customers().Where(c => Same(c["Code"], customerCode)).SelectMany(GroupIds).ToList();
            return ErpResult.Sets(Companies().Where(c => groups.Contains(Int(c["GROUPID"])))
                .Select(c => Row("COMPANYUNITID", c["COMPANYUNITID"], "NAME", c["NAME"], "SUBCOMPANYUNITID", c["SUBCOMPANYUNITID"], "GROUPID", c["GROUPID"])));
        }

        /// <summary>Stores a reminder for the contact; answers the contact's e-mail (null when the contact or its
        /// e-mail is unknown, and nothing is stored) and the mail server settings.</summary>
        public ErpResult AddPasswordReminder(string customerCode, string contactCode, string hash, string name, int? customerGroupId)
        {
            var customer = FindCustomer(customerCode, customerGroupId);
            var contact = customer == null ? null : FindContact(customer, contactCode);
            var email = contact == null ? null : contact["Email"] as string;
            if (!string.IsNullOrWhiteSpace(email))
            {
                _data.Table("passwordReminders").Add(Row(
                    "Id", _data.NextId("passwordReminders", "Id"),
                    "CustomerId", customer["CustomerId"],
                    "ContactId", contact["PersonNo"],
                    "CustomerGroupId", customerGroupId,
                    "IssueDate", DateTime.Now,
                    "Email", email,
                    "Hash", hash,
                    "Name", name));
            }
            return ErpResult.Sets(new[] { Row("Email", email) }, EmailConfigurationRows());
        }

        /// <summary>The reminder of a hash, under the column names of both flavours (PSR_ for XL, PR_ for Altum).</summary>
        public ErpResult GetPasswordReminder(string hash)
        {
            var rows = _data.Table("passwordReminders").Where(r => string.Equals((string)r["Hash"], hash, StringComparison.Ordinal)).Select(r => Row(
                "PSR_Id", r["Id"], "PSR_ContactId", r["ContactId"], "PSR_CustomerId", r["CustomerId"], "PSR_IssueDate", r["IssueDate"],
                "PSR_Email", r["Email"], "PSR_Hash", r["Hash"], "PSR_Name", r["Name"],
                "PR_Id", r["Id"], "PR_ContactId", r["ContactId"], "PR_CustomerId", r["CustomerId"], "PR_Date", r["IssueDate"],
                "PR_Email", r["Email"], "PR_CustomerGroupId", r["CustomerGroupId"], "PR_Hash", r["Hash"], "PR_Name", r["Name"])).ToList();
            var users = _data.Table("passwordReminders").Where(r => string.Equals((string)r["Hash"], hash, StringComparison.Ordinal))
                .Select(r => new { Reminder = r, Customer = Customers().FirstOrDefault(c => Int(c["CustomerId"]) == Int(r["CustomerId"])) })
                .Where(x => x.Customer != null)
                .Select(x => new { x.Reminder, x.Customer, Contact = Contacts().FirstOrDefault(k => Int(k["CustomerId"]) == Int(x.Customer["CustomerId"]) && Int(k["PersonNo"]) == Int(x.Reminder["ContactId"])) })
                .Where(x => x.Contact != null)
                .Select(x => Row("CustomerId", x.Customer["CustomerId"], "CustomerName", x.Customer["Code"], "ContactId", x.Contact["PersonNo"], "ContactName", x.Contact["Code"], "Email", x.Contact["Email"]));
            return ErpResult.Sets(rows, users);
        }

        /// <summary>Deletes the reminder of the hash and, when a contact is named, all reminders of that contact.</summary>
        public object DeletePasswordReminder(string hash, int? customerId, int? contactId, int? companyGroupId)
        {
            var removed = _data.Table("passwordReminders").RemoveAll(r =>
                string.Equals((string)r["Hash"], hash, StringComparison.Ordinal)
                || (customerId.HasValue && contactId.HasValue && Int(r["CustomerId"]) == customerId.Value && Int(r["ContactId"]) == contactId.Value
                    && (!companyGroupId.HasValue || r["CustomerGroupId"] == null || Int(r["CustomerGroupId"]) == companyGroupId.Value)));
            return removed;
        }

        /// <summary>Sets the ERP password as sent: XL upper-cased as text, Altum encrypted (CryptoHelper).</summary>
        public bool UpdatePassword(int customerId, int contactId, string password, int? customerGroupId)
        {
            var contact = ContactById(customerId, contactId);
            if (contact == null || password == null)
                return false;
            contact[IsAltum ? "PasswordEncrypted" : "Password"] = password;
            return true;
        }

        /// <summary>Sets the customer panel's own password (stored as sent, encrypted) and clears the failed-login counter.</summary>
        public bool UpdatePasswordInCustomerPanel(int customerId, int contactId, string password, int? customerGroupId)
        {
            var contact = ContactById(customerId, contactId);
            if (contact == null || password == null)
                return false;
            contact["PanelPassword"] = password;
            contact["FailedLogins"] = 0;
            return true;
        }

        /// <summary>Logs a sign-in (0, 1) or a password change (2).</summary>
        public void LogUser(int customerId, int contactId, string contact, string ipAddress, short type, int? customerGroupId)
        {
            _data.Table("userLog").Add(Row("Id", _data.NextId("userLog", "Id"), "CustomerId", customerId, "ContactId", contactId, "Contact", contact,
                "IpAddress", ipAddress, "Type", (int)type, "CustomerGroupId", customerGroupId, "Date", DateTime.Now));
        }

        public int AddErrorMessage(string customerName, string contactName, string header, string stackTrace, string absolutePath, DateTime timeStamp, string ipAddress, string browser)
        {
            var id = _data.NextId("errorMessages", "Id");
            _data.Table("errorMessages").Add(Row("Id", id, "CustomerName", customerName, "ContactName", contactName, "Header", header, "StackTrace", stackTrace,
                "AbsolutePath", absolutePath, "TimeStamp", timeStamp, "IpAddress", ipAddress, "Browser", browser));
            return id;
        }

        /// <summary>The ERP id of the default language (Altum: 1 pl, 2 en, 4 de, 6 fr).</summary>
        public int GetDefaultLanguage(int? customerGroupId)
        {
            return Languages().Where(l => Bool(l["CpL_IsDefault"])).Select(l => Int(l["CpL_ErpId"])).FirstOrDefault();
        }

        /// <summary>The failed sign-ins of a contact, or null when the contact has no customer panel password.</summary>
        public int? GetCounterOfFailedLogins(int customerId, int contactId, int? companyGroupId)
        {
            var contact = ContactById(customerId, contactId);
            if (contact == null || contact["PanelPassword"] == null)
                return null;
            return Int(contact["FailedLogins"]);
        }

        public void IncreaseCounterOfFailedLogins(int customerId, int contactId, int? companyGroupId)
        {
            var contact = ContactById(customerId, contactId);
            if (contact != null && contact["PanelPassword"] != null)
                contact["FailedLogins"] = Int(contact["FailedLogins"]) + 1;
        }

        public void ResetCounterOfFailedLogins(int customerId, int contactId, int? companyGroupId)
        {
            var contact = ContactById(customerId, contactId);
            if (contact != null && contact["PanelPassword"] != null)
                contact["FailedLogins"] = 0;
        }

        #endregion

        #region Languages and texts

        public ErpResult GetActiveLanguages()
        {
            return ErpResult.Sets(Languages().Where(l => Bool(l["Cpl_IsActive"])).Select(l => Row(
                "CpL_Id", l["CpL_Id"], "CpL_ErpId", l["CpL_ErpId"], "CpL_Name", l["CpL_Name"], "CpL_Code", l["CpL_Code"],
                "CpL_IsDefault", Bool(l["CpL_IsDefault"]), "Cpl_IsActive", Bool(l["Cpl_IsActive"]))));
        }

        /// <summary>The texts of a language in the given resource types (a list of rows with ResourceTypeId).</summary>
        public ErpResult GetResources(byte languageId, object resourcesTypes)
        {
            var types = new HashSet<int>();
            foreach (var item in resourcesTypes as IEnumerable ?? new object[0])
                types.Add(Convert.ToInt32(item.GetType().GetProperty("ResourceTypeId").GetValue(item)));
            return Resources(r => Int(r["LanguageId"]) == languageId && types.Contains(Int(r["Type"])));
        }

        public ErpResult GetResourcesByLanguageId(int languageId)
        {
            return Resources(r => Int(r["LanguageId"]) == languageId);
        }

        public ErpResult GetResourcesByLanguageCode(string languageCode)
        {
            var ids = Languages().Where(l => Same(l["CpL_Code"], languageCode)).Select(l => Int(l["CpL_Id"])).ToList();
            return Resources(r => ids.Contains(Int(r["LanguageId"])));
        }

        #endregion

        #region Configuration

        /// <summary>The global settings; confirmation at sign-in is required when the key names an existing text.</summary>
        public ErpResult GetGlobalConfiguration(string loginConfirmationResourceKey)
        {
            var row = new Dictionary<string, object>(_data.Table("globalConfiguration").FirstOrDefault() ?? new Dictionary<string, object>());
            row["IsLoginConfirmationRequired"] = loginConfirmationResourceKey != null && _data.Table("resources").Any(r => Same(r["Key"], loginConfirmationResourceKey));
            row["LoginConfirmationResourceKey"] = loginConfirmationResourceKey;
            return ErpResult.Sets(new[] { row });
        }

        public ErpResult GetEmailConfiguration()
        {
            return ErpResult.Sets(EmailConfigurationRows());
        }

        public ErpResult GetCustomerConfiguration(int customerId, int? customerGroupId)
        {
            return ErpResult.Sets(_data.Table("customerConfigurations").Where(r => Int(r["CustomerId"]) == customerId)
                .Select(r => new Dictionary<string, object>(r)));
        }

        public ErpResult GetCustomerGroupConfiguration(int customerGroupId)
        {
            return ErpResult.Sets(_data.Table("customerGroupConfigurations").Where(r => Int(r["CustomerGroupId"]) == customerGroupId)
                .Select(r => new Dictionary<string, object>(r)));
        }

        /// <summary>The states offered in the filter of a document type (the ERP's type number).</summary>
        public ErpResult GetDocumentFilterStates(int documentType)
        {
            return ErpResult.Sets(_data.Table("documentFilterStates").Where(r => Int(r["DocumentType"]) == documentType)
                .Select(r => Row("DFV_Id", r["DFV_Id"], "DFV_ResourceKey", r["DFV_ResourceKey"])));
        }

        #endregion

        #region Helpers

        private static bool IsAltum
        {
            get { return AppSettings.GetApplicationType == ApplicationType.Altum; }
        }

        private IEnumerable<Dictionary<string, object>> Languages() { return _data.Table("languages"); }
        private IEnumerable<Dictionary<string, object>> Customers() { return _data.Table("customers"); }
        private IEnumerable<Dictionary<string, object>> Contacts() { return _data.Table("contacts"); }
        private IEnumerable<Dictionary<string, object>> Companies() { return _data.Table("companies"); }

        private static IEnumerable<int> GroupIds(Dictionary<string, object> customer)
        {
            return ((customer["GroupIds"] as IEnumerable) ?? new object[0]).Cast<object>().Select(Int);
        }

        private Dictionary<string, object> FindCustomer(string code, int? customerGroupId)
        {
            return Customers().FirstOrDefault(c => Same(c["Code"], code) && (!customerGroupId.HasValue || GroupIds(c).Contains(customerGroupId.Value)));
        }

        private Dictionary<string, object> FindContact(Dictionary<string, object> customer, string code)
        {
            return Contacts().FirstOrDefault(k => Int(k["CustomerId"]) == Int(customer["CustomerId"]) && Same(k["Code"], code) && Bool(k["Active"]));
        }

        private Dictionary<string, object> ContactById(int customerId, int contactId)
        {
            return Contacts().FirstOrDefault(k => Int(k["CustomerId"]) == customerId && Int(k["PersonNo"]) == contactId);
        }

        /// <summary>The contact (first set) when it exists and passes the check; the second set says whether it did.</summary>
        private ErpResult UserResult(string customerName, string userName, int? customerGroupId, Func<Dictionary<string, object>, bool> check)
        {
            var customer = FindCustomer(customerName, customerGroupId);
            var contact = customer == null ? null : FindContact(customer, userName);
            var rows = new List<Dictionary<string, object>>();
            if (contact != null && check(contact))
                rows.Add(Row("CustomerId", customer["CustomerId"], "PersonNo", contact["PersonNo"], "CustomerName", customer["Code"], "CustomerFullName", customer["Name"],
                    "ContactName", contact["Code"], "Name", contact["Name"], "Email", contact["Email"], "CustomerGroupId", customerGroupId));
            return ErpResult.Sets(rows, new[] { Row("Result", rows.Count > 0) });
        }

        /// <summary>Passwords are stored as the panel sends them: Altum's and the panel's own encrypted
        /// (CryptoHelper.EncryptAndSave), compared exactly; XL's as text, compared without regard to case.</summary>
        private static bool PasswordMatches(string stored, string given, bool encrypted)
        {
            if (stored == null)
                return false;
            return encrypted
                ? string.Equals(stored, given, StringComparison.Ordinal)
                : string.Equals(stored, given, StringComparison.OrdinalIgnoreCase);
        }

        private IEnumerable<Dictionary<string, object>> EmailConfigurationRows()
        {
            return _data.Table("emailConfiguration").Select(r =>
            {
                var row = new Dictionary<string, object>(r);
                row["ProtocolSMTP"] = Convert.ToByte(r["ProtocolSMTP"]);
                return row;
            }).ToList();
        }

        private ErpResult Resources(Func<Dictionary<string, object>, bool> filter)
        {
            return ErpResult.Sets(_data.Table("resources").Where(filter)
                .GroupBy(r => ((string)r["Key"]).ToUpperInvariant()).Select(g => g.First())
                .Select(r => Row("Type", Convert.ToByte(r["Type"]), "Key", r["Key"], "Value", r["Value"])));
        }

        private static Dictionary<string, object> Row(params object[] namesAndValues)
        {
            var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < namesAndValues.Length; i += 2)
                row[(string)namesAndValues[i]] = namesAndValues[i + 1];
            return row;
        }

        private static int Int(object value)
        {
            return value == null ? 0 : Convert.ToInt32(value);
        }

        private static bool Bool(object value)
        {
            return value != null && Convert.ToBoolean(value);
        }

        private static bool Same(object a, string b)
        {
            return a != null && b != null && string.Equals(a.ToString().Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
