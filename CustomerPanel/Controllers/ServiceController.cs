/*
 * Serves the service page by rendering its default view, with no model or data.
 */
using CustomerPanel.Infrastructure;
using System.Web.Mvc;

namespace CustomerPanel.Controllers
{
    public class ServiceController : CpControllerBase
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
