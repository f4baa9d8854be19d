/*
 * Runs the anonymous password-reset flow for the customer panel on top of IAccountRepository.
 * CreateReminder asks the repository to store a reminder and mail a link built from the
 * ApplicationUrl setting and a culture-specific template. PasswordReminder renders the page for
 * the hash taken from that link's query. CheckHashIsValid and ResetPassword then check the hash
 * the same way: bad model gives 400, an unknown hash gives 404, and an expired reminder is deleted
 * and also gives 404. Every JSON reply is a localized message from the Login resources, and the
 * HTTP status code carries the outcome.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.PasswordRemind.Abstract;
using CustomerPanel.Data.Infrastructure.PasswordRemind.Const;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Infrastructure;
using CustomerPanel.Models.RemindPassword;

namespace CustomerPanel.Controllers
{
    public class RemindPasswordController : CpControllerBase
    {
        private readonly IAccountRepository _repository;
        /// <summary>
        /// Static, so one value is shared by every controller instance and request; zero means no
        /// fallback group.
        /// </summary>
        private static int _groupId;

        public RemindPasswordController(IAccountRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Before any action runs, sets the request's culture cookie to the default language of the
        /// customer group. The group comes from the groupId query value, or from _groupId when that
        /// value is missing or zero.
        /// </summary>
        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            base.Initialize(requestContext);

            // Skips the lookup when neither source can give a group.
            if (String.IsNullOrEmpty(requestContext.HttpContext.Request.QueryString["groupId"]) && _groupId == 0) return;

            // Convert.ToInt32 turns a null query value into 0, so a missing groupId also falls
            // back. For example, ?groupId=5 gives 5, and with no groupId and _groupId 3 it gives
            // 3.
            var customerGroupId = Convert.ToInt32(requestContext.HttpContext.Request.QueryString["groupId"]) == 0
                ? _groupId
                : Convert.ToInt32(requestContext.HttpContext.Request.QueryString["groupId"]);

            // Initialize is synchronous, so the repository call is run on the thread pool and
            // blocked on with Result.
            var defaultLanguage = Task.Run(() => _repository.GetDefaultLanguage(customerGroupId)).Result;

            // Only an existing cookie is overwritten, and only the request's copy changes, for
            // code later in this request that reads it. No new cookie is added.
            if (requestContext.HttpContext.Request.Cookies["_culture"] != null)
                requestContext.HttpContext.Request.Cookies["_culture"].Value = defaultLanguage;
        }

        [AllowAnonymous]
        public ActionResult GetCompanies(string customerName)
        {
            return Json(FindCompanies(customerName), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Projects repository rows into anonymous objects with lower-case members. These names
        /// become the JSON keys, and GetCompanyByName and IsCompanyGroupIdInt read them back
        /// through dynamic.
        /// </summary>
        private IEnumerable<dynamic> FindCompanies(string customerName)
        {
            var items = Task.Run(() => _repository.FindCompanies(customerName)).Result;
            return items.Select(c => new
            {
                client = c.COMPANYUNITID,
                name = c.NAME,
                groupClient = c.SUBCOMPANYUNITID,
                companyGroupId = c.GROUPID
            });
        }

        /// <summary>
        /// Returns an empty string when the Login resources cannot be loaded, so replies still
        /// serialize.
        /// </summary>
        private string GetResource(string key)
        {
            var resource = ResourcesManager.GetResources(AppAreas.Login);
            return resource == null ? String.Empty : resource.Get(key);
        }

        [System.Web.Mvc.HttpPost]
        [AllowAnonymous]
        public async Task<ActionResult> CheckHashIsValid(CheckIsHashValidRequestModel model)
        {
            try
            {
                if (!model.IsValid)
                {
                    Response.StatusCode = (int) HttpStatusCode.BadRequest;
                    return Json(GetResource("IncorrectLink"));
                }

                var hash = model.Hash;
                var passwordReminder = await _repository.GetPasswordReminder(hash);

                if (!PasswordReminderExists(passwordReminder))
                {
                    Response.StatusCode = (int) HttpStatusCode.NotFound;
                    return Json(GetResource("IncorrectLink"));
                }

                // A reminder past its validity is removed on first sight, so later checks of the
                // same hash report 404 as not found.
                if (!passwordReminder.IsActual)
                {
                    await DeletePasswordReminder(hash);
                    Response.StatusCode = (int) HttpStatusCode.NotFound;
                    return Json(GetResource("IncorrectLink"));
                }

                Response.StatusCode = (int) HttpStatusCode.OK;
                return Json(GetResource("ChangePasswordHashIsValid"));
            }
            catch (Exception e)
            {
                Logger.Log(e, true);
                Response.StatusCode = (int) HttpStatusCode.InternalServerError;
                return Json(GetResource("ExceptionMessage"));
            }
        }

        [System.Web.Mvc.HttpPost]
        [AllowAnonymous]
        public async Task<ActionResult> ResetPassword(RemindPasswordRequestModel model)
        {
            try
            {
                if (!model.IsValid)
                {
                    Response.StatusCode = (int) HttpStatusCode.BadRequest;
                    return Json(GetResource("InvalidDataSent"));
                }

                var hash = model.Hash;
                var passwordReminder = await _repository.GetPasswordReminder(hash);

                if (!PasswordReminderExists(passwordReminder))
                {
                    Response.StatusCode = (int) HttpStatusCode.NotFound;
                    return Json(GetResource("IncorrectLink"));
                }

                if (!passwordReminder.IsActual)
                {
                    await DeletePasswordReminder(hash);
                    Response.StatusCode = (int) HttpStatusCode.NotFound;
                    return Json(GetResource("IncorrectLink"));
                }

                // The client address is handed to the repository together with the password
                // change.
                var ipAddress = Request.UserHostAddress;
                // When the change fails, the reminder is not deleted, so the same link can still
                // be used.
                if (!await ChangePassword(model, passwordReminder, ipAddress))
                {
                    Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                    return Json(GetResource("ChangePasswordError"));
                }

                // On success the reminder is deleted by hash together with the customer, contact
                // and group ids. The expired-reminder path passes only the hash and leaves these
                // null.
                await DeletePasswordReminder(hash, passwordReminder.CustomerId, passwordReminder.ContactId, passwordReminder.CustomerGroupId);

                Response.StatusCode = (int) HttpStatusCode.OK;
                return Json(GetResource("ChangePasswordSuccess"));
            }
            catch (Exception e)
            {
                Logger.Log(e, true);
                Response.StatusCode = (int) HttpStatusCode.InternalServerError;
                return Json(GetResource("ExceptionMessage"));
            }
        }

        private async Task<bool> ChangePassword(RemindPasswordRequestModel model, IPasswordReminder passwordReminder, string ipAddress)
        {
            return await _repository.ChangePassword(passwordReminder.CustomerId, passwordReminder.ContactId, model.Password, passwordReminder.Name, ipAddress, passwordReminder.CustomerGroupId);
        }

        private async Task DeletePasswordReminder(string hash, int? customerId = null, int? contactId = null, int? companyGroupId = null)
        {
            await _repository.DeletePasswordReminder(hash, customerId, contactId, companyGroupId);
        }

        private RemindPasswordResponseModel PrepareRemindPasswordResponse(bool success, string message)
        {
            return new RemindPasswordResponseModel {Success = success, Message = message};
        }

        private static bool PasswordReminderExists(IPasswordReminder passwordReminder)
        {
            return passwordReminder != null;
        }

        [System.Web.Mvc.HttpPost]
        [AllowAnonymous]
        public async Task<ActionResult> CreateReminder(CreateRemindRequestModel model)
        {
            try
            {
                if (!model.IsValid)
                {
                    Response.StatusCode = (int) HttpStatusCode.BadRequest;
                    return Json(GetResource("InvalidDataSent"));
                }

                // Stays null unless the configured application type matches, so other deployments
                // add reminders without a group.
                int? companyGroupId = null;

                // With a configured company name, the customer name must resolve to a company
                // whose name equals that setting, ignoring case. Otherwise the reply is 404.
                if (IsAltumApplication() && CompanyNameExistsInAppSettings())
                {
                    var company = GetCompanyByName(model);
                    if (company == null)
                    {
                        Response.StatusCode = (int) (HttpStatusCode.NotFound);
                        return Json(GetResource("UserCompanyNotInConfig"));
                    }
                    // The matched company's group id replaces the value sent by the client. When
                    // that id is missing or not an integer, the nullable is null and ToString
                    // yields an empty string.
                    model.CompanyGroupId = GetCompanyIdIfExists(companyGroupId, company).ToString();
                }

                var urls = PrepareUrlsToCreatePasswordRemind();
                if (IsAltumApplication())
                    companyGroupId = Convert.ToInt32(model.CompanyGroupId);
                
                IAddPasswordReminderResponse addPasswordReminderResponse = await _repository.AddPasswordReminder(model.CustomerName, model.UserName, urls, companyGroupId);
                // The helper sets the status code as well as returning the message.
                return Json(PrepareResponseAfterAddPasswordReminder(addPasswordReminderResponse));
            }
            catch (Exception e)
            {
                Logger.Log(e, true);
                Response.StatusCode = (int) HttpStatusCode.InternalServerError;
                return Json(GetResource("ExceptionMessage"));
            }
        }

        /// <summary>
        /// Maps the repository outcome to a status and message. EmailDoesNotExist gives the same
        /// 500 and generic message as Exception. An unknown value throws, which CreateReminder's
        /// catch turns into a 500.
        /// </summary>
        private string PrepareResponseAfterAddPasswordReminder(IAddPasswordReminderResponse addPasswordReminderResponse)
        {
            switch (addPasswordReminderResponse.ReminderAdded)
            {
                case AddPasswordReminderResponseEnum.Exception:
                    Response.StatusCode = (int) HttpStatusCode.InternalServerError;
                    return GetResource("ExceptionMessage");

                case AddPasswordReminderResponseEnum.EmailDoesNotExist:
                    Response.StatusCode = (int) HttpStatusCode.InternalServerError;
                    return GetResource("ExceptionMessage");

                case AddPasswordReminderResponseEnum.ReminderSuccessfullyAdded:
                    Response.StatusCode = (int) HttpStatusCode.OK;
                    return GetResource("MailSend");

                default:
                    throw new ArgumentOutOfRangeException(nameof(addPasswordReminderResponse));
            }
        }

        private static CreateRemindResponseModel PrepareResponse(bool success, string message)
        {
            return new CreateRemindResponseModel { Success = success, Message = message };
        }

        /// <summary>
        /// Returns the link first and the mail template path second. Trimming the trailing slash
        /// keeps a single slash before the action path, and the whole link, host included, is
        /// lower-cased.
        /// </summary>
        private string[] PrepareUrlsToCreatePasswordRemind()
        {
            // The link goes to the panel's own address (appSetting ApplicationUrl), whatever host the request names.
            string changeRemindPasswordUrl = ConfigurationManager.AppSettings["ApplicationUrl"].TrimEnd('/') + Url.Action("PasswordReminder");
            changeRemindPasswordUrl = changeRemindPasswordUrl.ToLower();
            // Remove(2) keeps the first two letters of the culture name, so "pl-PL" selects
            // remindPasswordpl.html.
            var mailPath = System.Web.HttpContext.Current.Server.MapPath($"~/Templates/Mails/remindPassword{System.Threading.Thread.CurrentThread.CurrentCulture.Name.Remove(2)}.html");
            return new[] {changeRemindPasswordUrl, mailPath};
        }

        /// <summary>
        /// Called with null, so it returns the company's integer group id, or null when that id
        /// can't be parsed.
        /// </summary>
        private int? GetCompanyIdIfExists(int? companyGroupId, dynamic company)
        {
            int groupId;
            if (IsCompanyGroupIdInt(company, out groupId))
                companyGroupId = groupId;

            return companyGroupId;
        }

        /// <summary>
        /// Returns a bool through dynamic. A null group id gives false with 0, and otherwise the
        /// id's text is parsed, so 12 gives true with 12.
        /// </summary>
        private static dynamic IsCompanyGroupIdInt(dynamic company, out int parseResult)
        {
            if (company.companyGroupId == null)
            {
                parseResult = 0;
                return false;
            }

            return int.TryParse(company.companyGroupId.ToString(), out parseResult);
        }

        /// <summary>
        /// FirstOrDefault returns null when no company of that customer has the configured name.
        /// </summary>
        private dynamic GetCompanyByName(CreateRemindRequestModel model)
        {
            return
                FindCompanies(model.CustomerName).FirstOrDefault(m => string.Equals(m.name, AppSettings.CompanyName, StringComparison.OrdinalIgnoreCase));
        }

        private static bool CompanyNameExistsInAppSettings()
        {
            return !string.IsNullOrEmpty(AppSettings.CompanyName);
        }

        private static bool IsAltumApplication()
        {
            return AppSettings.GetApplicationType == ApplicationType.Altum;
        }

        /// <summary>
        /// This method get id from request
        /// queryString 6 is first character of hash id
        /// </summary>
        private string SeparateHashFromHttpQuery(string query)
        {
            try
            {
                return String.IsNullOrEmpty(query) ? "" : query.Substring(6);
            }
            catch (Exception e)
            {
                Logger.Log(e, true);
                return string.Empty;
            }
        }

        /// <summary>
        /// Renders the reset page without checking the hash. Validity is decided later by
        /// CheckHashIsValid and ResetPassword.
        /// </summary>
        [AllowAnonymous]
        public ActionResult PasswordReminder()
        {
            var id = SeparateHashFromHttpQuery(Request.Url.Query);
            var model = new PasswordReminderViewModel {Hash = id};
            // Named: the mailed link is lower-cased, and view files are found by exact case under Mono.
            return View("PasswordReminder", model);
        }
    }
}
