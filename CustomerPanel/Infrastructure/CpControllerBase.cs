/*
 * Base controller that puts the request's culture in place before actions run and lets an action
 * switch it. The class attribute redirects plain HTTP requests to HTTPS when
 * AppSettings.GetRequireSsl returns true.
 */
using CustomerPanel.Data.Helpers;
using System;
using System.Web;
using System.Web.Mvc;

namespace CustomerPanel.Infrastructure
{
    [RequireSsl(typeof(AppSettings), "GetRequireSsl")]
    public class CpControllerBase : Controller
    {
        protected override IAsyncResult BeginExecuteCore(AsyncCallback callback, object state)
        {
            // This runs before the base pipeline, so the culture taken from the "_culture" cookie
            // or the browser languages applies to the whole action.
            CultureHelper.SetCultureFromRequest(Request.Cookies["_culture"], Request.UserLanguages);

            return base.BeginExecuteCore(callback, state);
        }

        public void ChangeCulture(string culture)
        {
            culture = CultureHelper.GetImplementedCulture(culture);

            RouteData.Values["culture"] = culture;

            HttpCookie cultureCookie = Request.Cookies["_culture"];

            if (cultureCookie != null)
            {
                cultureCookie.Value = culture;
            }
            else
            {
                cultureCookie = new HttpCookie("_culture")
                {
                    Value = culture,
                    Expires = DateTime.Now.AddYears(1)
                };
            }

            // The cookie goes back with this response, but the thread culture set in
            // BeginExecuteCore is not changed here.
            Response.Cookies.Add(cultureCookie);
        }
    }
}
