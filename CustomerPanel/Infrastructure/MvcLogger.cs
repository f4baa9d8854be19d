/*
 * MVC exception filter that writes every unhandled exception to Logger. For signed-in users it
 * also stores details through ILoginErrorsRepository and leaves the exception unhandled for the
 * normal error pipeline. For anonymous requests it marks the exception handled and either
 * redirects to the login page or replaces the response with a fixed HTML message.
 */
namespace CustomerPanel.Infrastructure
{
    using CustomerPanel.Data.Helpers;
    using CustomerPanel.Data.Repositories.Interfaces;
    using CustomerPanel.Data.Security;

    using System;
    using System.Web;
    using System.Web.Mvc;

    public class MvcLogger : IExceptionFilter
    {
        private readonly ILoginErrorsRepository _errorsRepository;

        public MvcLogger(ILoginErrorsRepository errorsRepository)
        {
            _errorsRepository = errorsRepository;
        }

        public void OnException(ExceptionContext filterContext)
        {
            // Logging happens before anything else, so every exception is recorded even if the
            // repository call below fails.
            Logger.Log(filterContext.Exception, true);
            var cpIdentity = IdentityService.GetIdentity();
            // The identity name is expected as two '|' separated parts: the first becomes userCode
            // and the second controllerName. Blank placeholders are used when nobody is signed in.
            var nameSplit = cpIdentity == null ? new[] { string.Empty, string.Empty } : cpIdentity.Name.Split('|');
            var exceptionMessage = filterContext.Exception.GetInnermostMessage();
            var request = filterContext.HttpContext.Request;
            var controllerName = nameSplit[1];
            var userCode = nameSplit[0];

            if (cpIdentity != null)
            {
                // Without a request URL nothing is written to the repository.
                if (request.Url != null)
                {
                    _errorsRepository.LogError(
                                               controllerName,
                                               userCode,
                                               exceptionMessage,
                                               filterContext.Exception.StackTrace,
                                               request.Url.AbsolutePath,
                                               DateTime.Now,
                                               request.UserHostAddress,
                                               request.Browser.Browser);
                }
            }
            else
            {
                // Marking the exception handled stops MVC's default error handling, so the result
                // or response written below is what the anonymous client receives.
                filterContext.ExceptionHandled = true;
                // Request-validation failures, thrown for input such as markup in form fields,
                // send the user back to Account/Login.
                if (filterContext.Exception is HttpRequestValidationException)
                {
                    filterContext.Result = new RedirectToRouteResult(new System.Web.Routing.RouteValueDictionary
                                                                         {
                                                                             { "controller", "Account" },
                                                                             { "action", "Login" }
                                                                         });
                }
                else
                {
                    // The partial output is cleared first, so only the fixed message is sent.
                    filterContext.HttpContext.Response.Clear();
                    filterContext.HttpContext.Response.Write("<div style=\"margin-left:auto; margin-right:auto; padding-top: 30px; font-size:1.2em; width:250px;\">Platforma B2B jest niedostępna</div>");
                }
            }
        }
    }
}
