/*
 * Serves the default view anonymously, with no signed-in user required, through CpControllerBase.
 */
using System.Web.Mvc;
using CustomerPanel.Infrastructure;

namespace CustomerPanel.Controllers
{
    public class IndexController : CpControllerBase
    {
        [AllowAnonymous, HttpGet]
        public System.Web.Mvc.ActionResult Index()
        {
            return View();
        }
    }
}
