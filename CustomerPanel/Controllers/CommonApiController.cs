/*
 * Web API controller under api/Common with two read-only endpoints. The first returns menu items
 * for the signed-in caller's customer and contact in the current language, fetched through the
 * injected parameters repository. The second returns resources for four page keys through
 * ResourcesManager.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using CustomerPanel.Core;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.Infrastructure;
namespace CustomerPanel.Controllers
{
    [RoutePrefix("api/Common")]
    public class CommonApiController : ApiController
    {
        private readonly IParametersRepository _repository;

        public CommonApiController(IParametersRepository repository)
        {
            _repository = repository;
        }


        [Route("menuItems")]
        public async Task<IHttpActionResult> GetMenuItems()
        {
            // The menu is scoped by both ids taken from this identity, plus the current language.
            var identity = IdentityService.GetIdentity();
            var model = await _repository.GetMenuItems(Language.Current, identity.CustomerId, identity.ContactId);
            return Ok(model);
        }

        /// <summary>
        /// With AllowAnonymous, this action runs without an authenticated caller, unlike
        /// GetMenuItems.
        /// </summary>
        [Route("resources")]
        [AllowAnonymous]
        public async Task<IHttpActionResult> GetResources()
        {
            // Page keys are passed as bytes, and only these four are fetched, so a new page needs
            // its key added here.
            var model = await ResourcesManager.GetResourcesAsync(new byte[]
            {
                RequestModels.Language.PageOrganisations,

                RequestModels.Language.PageContacts,

                RequestModels.Language.PageLogin,

                RequestModels.Language.PageSettings
            });
            return Ok(model);
        }
    }
}
