/*
 * Serves the reports page by rendering its default view, with no model or data.
 */
using CustomerPanel.Infrastructure;
using System.Web.Mvc;

namespace CustomerPanel.Controllers
{
    public class ReportsController : CpControllerBase
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
