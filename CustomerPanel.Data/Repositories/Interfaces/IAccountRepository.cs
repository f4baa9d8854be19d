/*
 * Provides account data access: verifying users, finding companies, password reminders and
 * password changes, default language, login logging, and a failed-login counter per contact. Every
 * member is asynchronous, and most take an optional or nullable customer group id.
 */
namespace CustomerPanel.Data.Repositories.Interfaces
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading.Tasks;
    using Infrastructure.PasswordRemind.Abstract;
    using Insight.Database;

    public interface IAccountRepository
    {
        /// <summary>
        /// Returns two Insight.Database result sets, the second of bool; customerGroupId defaults
        /// to null when omitted.
        /// </summary>
        Task<Results<object, bool>> VerifyUser(string customerName, string userName, string password,
            int? customerGroupId = null);

        Task<IEnumerable<dynamic>> FindCompanies(string customerCode);
        Task InitializeAltumApi(CultureInfo culture, string customerName, string contactName, int? customerGroupId = null);
        Task<string> GetCompanyTin(int customerGroupId);
        Task<IAddPasswordReminderResponse> AddPasswordReminder(string customerCode, string contactCode, string[] urls, int? customerGroupId);
        Task<IPasswordReminder> GetPasswordReminder(string hash);
        Task<bool> ChangePassword(int customerId, int contactId, string password, string identityName, string ipAddress, int? customerGroupId);

        Task DeletePasswordReminder(string hash, int? customerId, int? contactId, int? companyGroupId);

        Task<string> GetDefaultLanguage(int? customerGroupId);

        /// <summary>
        /// Takes the log type as a short rather than as a LogType value.
        /// </summary>
        Task LogUser(string ipAddress, short type);

        /// <summary>
        /// Reads, increases and resets the failed-login counter per customer, contact and nullable
        /// company group; the read returns a nullable count.
        /// </summary>
        Task<int?> GetCounterOfFailedLogins(int customerId, int contactId, int? companyGroupId);

        Task IncreaseCounterOfFailedLogins(int customerId, int contactId, int? companyGroupId);

        Task ResetCounterOfFailedLogins(int customerId, int contactId, int? companyGroupId);
    }
}
