/*
 * Returns the active languages as JSON to any caller, signed in or not, reading them from a static
 * holder through a single GET action.
 */
using System.Web.Mvc;

using CustomerPanel.Infrastructure;

namespace CustomerPanel.Controllers
{
    public class LanguagesController : CpControllerBase
    {
        #region members

        private readonly Data.Infrastructure.Languages.Abstract.IActiveLanguagesProvider _activeLanguagesProvider;

        #endregion members

        #region constructor(s)

        public LanguagesController(Data.Infrastructure.Languages.Abstract.IActiveLanguagesProvider activeLanguagesProvider)
        {
            _activeLanguagesProvider = activeLanguagesProvider;
        }

        #endregion constructor(s)

        #region methods

        [AllowAnonymous]
        [HttpGet]
        public ActionResult GetActive()
        {
            var active = Data.Infrastructure.Languages.Concrete.ActiveLanguagesHolder.GetActiveLanguages();

            Response.StatusCode = 200;
            // AllowAnonymous lets the language list load before login; AllowGet is needed because
            // MVC's Json refuses GET requests by default.
            return Json(active.ActiveLanguages, JsonRequestBehavior.AllowGet);
        }

        #endregion methods
    }
}
