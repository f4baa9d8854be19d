/*
 * Serves the production page: Index renders its default view with no model through the panel's
 * controller base.
 */
using System.Net.Http;
using System.Web.Mvc;
using System.Web.Http;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Infrastructure;
using CustomerPanel.Security;

namespace CustomerPanel.Controllers
{
    public class ProductionController : CpControllerBase
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
