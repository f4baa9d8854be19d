/*
 * Serves the settings page by rendering its default view, with no model or data.
 */
using CustomerPanel.Infrastructure;
using System.Web.Mvc;

namespace CustomerPanel.Controllers
{
    public class SettingsController : CpControllerBase
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
