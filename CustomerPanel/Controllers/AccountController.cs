/*
 * Handles sign-in, sign-out and related lookups for the customer panel as JSON endpoints. Login
 * reads a raw JSON body and passes it through a fixed chain of checks (already signed in, company
 * group, login confirmation, user lookup, failed-login counter, password), each returning its own
 * status code and localized message. After a successful login it loads the customer and group
 * configuration into a holder, starts the Altum API when needed and issues the
 * forms-authentication cookie. LogOff removes that same configuration, using an identifier built
 * the same way as at login. The remaining endpoints expose the application type, company lists,
 * anti-forgery tokens and login-confirmation settings.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Authentication.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Infrastructure.Logging.Const;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.Infrastructure;
using CustomerPanel.Models;
using CustomerPanel.Security;
using CustomerPanel.Security.Abstract;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.Security;

namespace CustomerPanel.Controllers
{
    public class AccountController : CpControllerBase
    {
        /// <summary>
        /// Used for company lookup, failed-login counters, login/logout logging and Altum
        /// initialization.
        /// </summary>
        private readonly IAccountRepository _repository;
        private readonly IConfigurationSetter _configurationSetter;
        private readonly IConfigurationRemover _configurationRemover;
        private readonly INumberOfFailedLoginChecker _numberOfFailedLoginChecker;
        private readonly IIsLoginConfirmationRequiredChecker _isLoginConfirmationRequiredChecker;
        private readonly IAuthenticateConfigurationPreparator _authenticateConfigurationPreparator;

        public AccountController(IAccountRepository repository, IConfigurationSetter configurationSetter,
            IConfigurationRemover configurationRemover, INumberOfFailedLoginChecker numberOfFailedLoginChecker,
            IIsLoginConfirmationRequiredChecker isLoginConfirmationRequiredChecker, IAuthenticateConfigurationPreparator authenticateConfigurationPreparator)
        {
            _repository = repository;
            _configurationSetter = configurationSetter;
            _configurationRemover = configurationRemover;
            _numberOfFailedLoginChecker = numberOfFailedLoginChecker;
            _isLoginConfirmationRequiredChecker = isLoginConfirmationRequiredChecker;
            _authenticateConfigurationPreparator = authenticateConfigurationPreparator;
        }

        [HttpGet, AllowAnonymous]
        public ActionResult IsLoggedIn()
        {
            return Json(IsAuthenticated(), JsonRequestBehavior.AllowGet);
        }

        [HttpPost, AllowAnonymous]
        public ActionResult SetCulture(string culture)
        {
            ChangeCulture(culture);
            return new HttpStatusCodeResult(HttpStatusCode.OK);
        }

        [HttpGet, AllowAnonymous]
        public ActionResult GetCompanies(string customerName)
        {
            return Json(FindCompanies(customerName), JsonRequestBehavior.AllowGet);
        }

        [HttpPost, AllowAnonymous]
        public async Task<ActionResult> Login()
        {
            try
            {
                if (IsAuthenticated())
                {
                    return new HttpStatusCodeResult(HttpStatusCode.MethodNotAllowed);
                }

                var stream = Request.InputStream;
                stream.Seek(0, SeekOrigin.Begin);
                var jsonData = new StreamReader(stream).ReadToEnd();

                LoginModel model;
                try
                {
                    model = JsonConvert.DeserializeObject<LoginModel>(jsonData);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex);
                    Response.StatusCode = 400;
                    return Json(ex.Message);
                }

                // For Altum the company group id must end up as an integer, either taken from the
                // configured company or sent by the client.
                if (AppSettings.GetApplicationType == ApplicationType.Altum)
                {
                    // When the configured CompanyName is set, the client's CompanyGroupId is
                    // overwritten by the GroupId of the company whose name matches it, ignoring
                    // case. For example, CompanyName "Acme" matches a company named "ACME", and
                    // that company's GroupId replaces the group id sent by the client.
                    if (model.CustomerName != null && !string.IsNullOrEmpty(AppSettings.CompanyName))
                    {
                        var company = FindCompanies(model.CustomerName)
                            .FirstOrDefault(m => string.Equals(m.Name, AppSettings.CompanyName, StringComparison.OrdinalIgnoreCase));

                        if (company == null)
                        {
                            Logger.Log("User company not in config!");
                            Response.StatusCode = 400;
                            return Json(GetResource("UserCompanyNotInConfig"));
                        }

                        model.CompanyGroupId = company.GroupId.ToString();
                    }

                    if (!int.TryParse(model.CompanyGroupId, out var companyGroupId))
                    {
                        Logger.Log("Company Group Id could not be parses to int!");
                        Response.StatusCode = 400;
                        return Json(GetResource("InvalidCompanyName"));
                    }
                }

                // The language is cast through int, so ApplicationLanguage and Language are
                // matched by numeric value. A 406 here means the client must send
                // LoginConfirmation = true.
                if (_isLoginConfirmationRequiredChecker
                    .CheckIsLoginConfirmationRequired((ApplicationLanguage) (int) Language.Current).IsRequired &&
                    !model.LoginConfirmation)
                {
                    Logger.Log("When config ResourceKeyOfLoginConfirmation exists, confirmation is required");
                    Response.StatusCode = 406;
                    return Json(GetResource("InvalidCompanyName"));
                }

                var userFullName = SecurityExtentions.GetUserFullName(model.CustomerName, model.UserName, model.CompanyGroupId);
                var userData = (CpMembershipUser) Membership.GetUser(userFullName);
                if (userData == null)
                {
                    Response.StatusCode = 401;
                    return Json(GetResource("InvalidLoginOrPassword"));
                }

                // The counter check runs before the password is validated, so an account whose
                // counter has overflowed is refused even when the correct password is given.
                var newUserVerification = AppSettings.IsNewUserVerification;
                if (newUserVerification)
                {
                    // Convert.ToInt32 turns a null CompanyGroupId into 0 and throws
                    // FormatException on non-numeric text. Outside Altum the id is not validated
                    // earlier, so bad text ends in the outer catch with a 500.
                    var userMightBeAuthenticate = await _numberOfFailedLoginChecker.CounterIsOverflow(
                        userData.CustomerId,
                        userData.ContactId,
                        Convert.ToInt32(model.CompanyGroupId));

                    if (!userMightBeAuthenticate.PasswordExists)
                    {
                        Response.StatusCode = 500;
                        return Json(GetResource("InvalidLoginOrPassword"));
                    }

                    if (userMightBeAuthenticate.CounterIsOverFlow)
                    {
                        Response.StatusCode = 406;
                        return Json(GetResource("CounterOfFailedLoginsIsOverflow"));
                    }
                }

                // A wrong password only raises the counter when verification is on. The counter is
                // reset only after the cookie has been issued further down.
                if (!Membership.ValidateUser(userFullName, model.Password))
                {
                    if (newUserVerification)
                    {
                        await _repository.IncreaseCounterOfFailedLogins(userData.CustomerId, userData.ContactId, Convert.ToInt32(model.CompanyGroupId));
                    }
                    Response.StatusCode = 401;
                    return Json(GetResource("InvalidLoginOrPassword"));
                }

                // Configuration must be in the holder before Altum starts and before the user gets
                // an authenticated cookie.
                await SetCustomerAndGroupConfigurationIfRequired(userData);

                if (AppSettings.GetApplicationType == ApplicationType.Altum)
                {
                    Task task = null;
                    // The request thread's culture is captured and passed explicitly to the
                    // initializer, which runs on a pool thread. The repository is resolved again
                    // inside the task instead of using the injected instance.
                    var culture = Thread.CurrentThread.CurrentCulture;
                    if (!AltumApi.IsInitialized)
                    {
                        // The task is set here, not in the lambda, so the wait below never misses it.
                        task = Task.Run(() =>
                        {
                            var repository = DependencyResolver.Current.GetService<IAccountRepository>();
                            return repository.InitializeAltumApi(culture, model.CustomerName, model.UserName,
                                Convert.ToInt32(model.CompanyGroupId));
                        });
                    }

                    // There is always a two-second wait, even when the API was already
                    // initialized. While a task runs, polling continues in one-second steps until
                    // it completes, so the request thread stays blocked for the whole
                    // initialization.
                    Thread.Sleep(2000);

                    if (task != null)
                    {
                        do
                        {
                            Thread.Sleep(1000);
                        } while (!task.IsCompleted);
                    }

                    // Success is judged only by AltumApi.IsInitialized. The task's result and any
                    // exception it holds are never read.
                    if (!AltumApi.IsInitialized)
                    {
                        Logger.Log("Altum api could not be initialized!");
                        var loginFailed = GetResource("LoginFailed");
                        Response.StatusCode = 500;
                        return Json(loginFailed);
                    }
                }

                // This sets the forms-authentication cookie, made persistent when RememberMe is
                // true, and writes a redirect. Clearing the content and returning the status
                // result turns the response into a plain 200 for the AJAX caller.
                FormsAuthentication.RedirectFromLoginPage(userFullName, model.RememberMe);

                if (newUserVerification)
                {
                    await _repository.ResetCounterOfFailedLogins(userData.CustomerId, userData.ContactId,
                        Convert.ToInt32(model.CompanyGroupId));
                }

                Response.ClearContent();
                return new HttpStatusCodeResult(HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
                Response.StatusCode = 500;
                return Json(ex.Message);
            }
        }

        /// <summary>
        /// XL keys the configuration by customer id only. Other application types key it by
        /// customer and customer group and also load a separate group configuration.
        /// </summary>
        private async Task SetCustomerAndGroupConfigurationIfRequired(CpMembershipUser userData)
        {
            CustomerIdentifier customerIdentifier;

            if (AppSettings.GetApplicationType == ApplicationType.XL)
            {
                customerIdentifier = new CustomerIdentifier(userData.CustomerId);
                await _configurationSetter.SetCustomerConfigurationInHolder(customerIdentifier);
            }
            else
            {
                customerIdentifier = new CustomerIdentifier(userData.CustomerId, userData.CustomerGroupId);
                await _configurationSetter.SetCustomerConfigurationInHolder(customerIdentifier);
                await _configurationSetter.SetCustomerGroupConfigurationInHolder(userData.CustomerGroupId);
            }
        }

        [HttpPost, ValidateAntiForgeryHeader]
        public ActionResult LogOff()
        {
            // The identifier is read from the current identity before SignOut runs.
            // PrepareCustomerIdentifier mirrors the XL and non-XL split of
            // SetCustomerAndGroupConfigurationIfRequired, so the same holder entry is removed.
            var customerIdentifier = PrepareCustomerIdentifier();
            _configurationRemover.RemoveCustomerConfigurationInHolder(customerIdentifier);

            FormsAuthentication.SignOut();
            _repository.LogUser(Request.UserHostAddress, (short) LogType.Logout);
            return new HttpStatusCodeResult(HttpStatusCode.OK);
        }

        /// <summary>
        /// For XL the group id is passed as a null int?, matching the single-argument
        /// CustomerIdentifier built at login.
        /// </summary>
        private static CustomerIdentifier PrepareCustomerIdentifier()
        {
            var identity = IdentityService.GetIdentity();
            return new CustomerIdentifier(
                identity.CustomerId,
                AppSettings.GetApplicationType == ApplicationType.XL
                    ? null as int?
                    : identity.CustomerGroupId);
        }

        [HttpGet]
        public async Task LogUser()
        {
            // Records a Login entry for the caller's host address. This is the counterpart of the
            // Logout entry written by LogOff.
            await _repository.LogUser(Request.UserHostAddress, (short) LogType.Login);
        }

        [AllowAnonymous, HttpGet]
        public ActionResult GetApplicationType()
        {
            // Returns the numeric value of the enum, not its name.
            return Json((int) AppSettings.GetApplicationType, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The repository call runs through Task.Run and is blocked on with Result. Its
        /// continuations therefore do not need the request context that the blocking call occupies.
        /// A failure surfaces as an AggregateException. Login reads only the Name and GroupId of
        /// the projected objects.
        /// </summary>
        private IEnumerable<dynamic> FindCompanies(string customerName)
        {
            var task = Task.Run(() => _repository.FindCompanies(customerName));
            
            return task.Result.Select(c => new
            {
                Id = c.COMPANYUNITID,
                Name = c.NAME,
                SubCompanyUnitId = c.SUBCOMPANYUNITID,
                GroupId = c.GROUPID
            });
        }

        private string GetResource(string key)
        {
            // Messages come from the Login resource area. If that area has no resources, the
            // caller receives an empty string.
            var allResources = ResourcesManager.GetResources(AppAreas.Login);
            return allResources == null ? string.Empty : allResources.Get(key);
        }

        private bool IsAuthenticated()
        {
            // Checks each step for null, so an anonymous request or a missing identity gives false
            // instead of throwing.
            return User != null && User.Identity != null && User.Identity.IsAuthenticated;
        }

        [HttpGet]
        public ActionResult AntiForgeryTokenForAjaxGet()
        {
            var csrfAntiForgeryToken = Token();
            return Json(csrfAntiForgeryToken, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult AntiForgeryTokenForAjaxPost()
        {
            var csrfAntiForgeryToken = Token();
            return Json(csrfAntiForgeryToken);
        }

        private static string Token()
        {
            // The anti-forgery hidden input is rendered through an HtmlHelper with an empty
            // ViewContext, and only its value attribute is kept.
            var fakeView = new ViewPage();
            var htmlHelper = new HtmlHelper(new ViewContext(), fakeView);
            var fullValue = htmlHelper.AntiForgeryToken().ToString();
            // The 7 added is the length of the text value plus its opening quote, so the substring
            // starts at the first character of the token. For example, from the input markup
            // value="abc" />, this leaves abc" />, and the next step cuts at the quote to give
            // abc.
            var tokenValueSubstring = fullValue.Substring(fullValue.IndexOf(
                                          "value=\"",
                                          StringComparison.Ordinal) +
                                      7);
            return tokenValueSubstring.Substring(
                0,
                tokenValueSubstring.IndexOf(
                    "\"",
                    StringComparison.Ordinal));
        }

        [AllowAnonymous]
        [HttpGet]
        public ActionResult IsLoginConfirmationRequired()
        {
            // Returns the same authenticate configuration that decides whether Login demands
            // LoginConfirmation, so the client can show the confirmation before it posts.
            var languageConfiguration = _authenticateConfigurationPreparator.GetAuthenticateConfiguration();
            return Json(languageConfiguration, JsonRequestBehavior.AllowGet);
        }
    }
}
