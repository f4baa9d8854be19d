/*
 * Exposes the promotion list and the products of one promotion under api/Promotions. Both actions
 * read the caller's identity, replace a null text filter with an empty string and hand paging and
 * filter-state flags to the promotions repository.
 */
using System.Threading.Tasks;
using System.Web.Http;

using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Infrastructure;

namespace CustomerPanel.Controllers
{
    [RoutePrefix("api/Promotions")]
    public class PromotionsApiController : ApiController
    {

        private readonly IPromotionsRepository _repository;

        public PromotionsApiController(IPromotionsRepository repository)
        {
            _repository = repository;
        }

        [Route]
        public async Task<IHttpActionResult> Get(string filter, int skip, int top, bool getFilter, bool updateFilter)
        {
            var identity = Data.Security.IdentityService.GetIdentity();

            if (filter == null) filter = string.Empty;

            var promotionList = await _repository.GetPromotionList(Language.Current, identity.CustomerId,
                identity.ContactId, filter, skip, top, getFilter, updateFilter);
            return Ok(promotionList);
        }

        /// <summary>
        /// id comes from the route and everything else from the query; top is nullable, so it may
        /// reach the repository as null.
        /// </summary>
        [Route("{id:int}")]
        public async Task<IHttpActionResult> Get(int id, int groupId, string filter, bool isNameFiltered, bool isCodeFiltered,
            bool isProducerFiltered, bool isDescriptionFiltered, bool isBrandFiltered, int brandId,
            int warehouseId, bool onlyAvailable, bool filterInGroup, string features, string attributes, int skip, int? top, bool getFilter, bool updateFilter)
        {
            var identity = Data.Security.IdentityService.GetIdentity();

            if (filter == null) filter = string.Empty;

            // Unlike the list call, only the customer id goes to the repository here, and the
            // features and attributes strings are each turned into a list by
            // Helper.CreateFeatureList first.
            var promotionDetails = await _repository.GetPromotionDetails(
                Language.Current,
                identity.CustomerId,
                id,
                groupId,
                filter,
                isNameFiltered,
                isCodeFiltered,
                isProducerFiltered,
                isDescriptionFiltered,
                isBrandFiltered,
                brandId,
                warehouseId,
                onlyAvailable,
                filterInGroup,
                Helper.CreateFeatureList(features),
                Helper.CreateFeatureList(attributes),
                skip,
                top,
                getFilter,
                updateFilter);

            return Ok(promotionDetails);
        }
    }
}
