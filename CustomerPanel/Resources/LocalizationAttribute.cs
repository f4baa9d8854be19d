/*
 * Web API action filter that sets the current culture from the "_culture" cookie and the browser's
 * languages before each action, as PrintHandler does.
 */
using System.Web;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using CustomerPanel.Infrastructure;

namespace CustomerPanel.Resources
{
    public class LocalizationAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var request = HttpContext.Current.Request;

            CultureHelper.SetCultureFromRequest(request.Cookies["_culture"], request.UserLanguages);
        }
    }
}
