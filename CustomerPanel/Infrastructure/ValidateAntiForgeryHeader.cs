/*
 * Web API filter that checks an anti-forgery token sent in the __RequestVerificationToken header
 * against the cookie of the same name. It answers 400 Bad Request, and the action does not run,
 * when either value is missing or the pair fails validation.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Helpers;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace CustomerPanel.Infrastructure
{
    public class ValidateAntiForgeryHeader : ActionFilterAttribute
    {
        private const string KEY_NAME = "__RequestVerificationToken";
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var headers = actionContext.Request.Headers;

            if (!headers.TryGetValues(KEY_NAME, out var headerValues))
            {
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.BadRequest);
            }
            else
            {
                // Only the first value of the header is checked.
                var headerToken = headerValues.First();
                // Takes the token cookie from the first Cookie header; null means that header did
                // not carry it.
                var cookieState = headers
                        .GetCookies()
                        .Select(c => c[KEY_NAME])
                        .FirstOrDefault();

                if (cookieState == null)
                {
                    actionContext.Response = new HttpResponseMessage(HttpStatusCode.BadRequest);
                }
                else
                {
                    try
                    {
                        AntiForgery.Validate(cookieState.Value, headerToken);
                        // The base filter runs only after the pair passes. Setting Response in the
                        // other branches keeps the action from running.
                        base.OnActionExecuting(actionContext);
                    }
                    catch (System.Web.Mvc.HttpAntiForgeryException)
                    {
                        actionContext.Response = new HttpResponseMessage(HttpStatusCode.BadRequest);
                    }
                }
            }
        }
    }
}
