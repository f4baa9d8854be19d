/*
 * Serves the customer panel's item API under api/Items: article lists and details, saved filter
 * profiles, the group tree, warehouses, units, parameter classes and values, unit conversion and
 * prices. Every action delegates to the injected IItemsRepository. Most actions first read the
 * caller's identity, so the customer and contact ids go with each query, and many also pass
 * Language.Current. Filter profiles are stored as XML: AddFilterProfile writes a Filter with
 * DataContractSerializer, and GetFilterProfileInternal reads it back with the same serializer, so
 * the Filter data contract must stay readable for profiles already saved. Flags on the repository
 * results decide between Ok and a Forbidden or NoContent status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Web.Http;
using System.Xml;
using System.Xml.Linq;
using CustomerPanel.Data.Infrastructure.Article.GettingPriceAndStockLevel.Abstract;
using CustomerPanel.Data.Infrastructure.Article.GettingList.Abstract;
using CustomerPanel.Data.Infrastructure.Article.GettingDetails.Abstract;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.Infrastructure;
using CustomerPanel.Models;
using Newtonsoft.Json;
using CustomerPanel.Data.Model;
using Insight.Database;

namespace CustomerPanel.Controllers
{
    [RoutePrefix("api/Items")]
    public class ItemsApiController : ApiController
    {
        /// <summary>
        /// Repository shared by every action; it is set only in the constructor.
        /// </summary>
        private readonly IItemsRepository _repository;

        public ItemsApiController(IItemsRepository repository)
        {
            _repository = repository;
        }

        [Route]
        public async Task<IHttpActionResult> Get(byte cartId, int groupId, string filter, int warehouseId, bool onlyAvailable, bool filterInGroup, string features, string attributes, int skip, int? top)
        {
            var identity = IdentityService.GetIdentity();
            // The features and attributes query strings are both turned into lists by
            // Helper.CreateFeatureList. Skip and top page the list, and top may be null.
            var result = await _repository.GetArticleList(Language.Current, identity.CustomerId, identity.ContactId, cartId, groupId, filter, warehouseId, onlyAvailable, filterInGroup, Helper.CreateFeatureList(features), Helper.CreateFeatureList(attributes), skip, top);
            // Only the HaveAccess flag is checked here. On success the whole result object is
            // returned, flag included, not just its rows.
            return result.HaveAccess ? Ok(result) : StatusCode(HttpStatusCode.Forbidden);
        }

        [Route("{id}")]
        public async Task<IHttpActionResult> Get(int id, byte cartId, short unitNo, int? warehouseId, string features)
        {
            var identity = IdentityService.GetIdentity();
            var result = await _repository.GetArticleDetails(Language.Current, id, identity.CustomerId, identity.ContactId, cartId, unitNo, warehouseId, Helper.CreateFeatureList(features));
            // The non-short-circuit & evaluates all three flags, and all must be true. For
            // example, access true, accessible true and not in the current price list gives 403.
            // Only Items goes into the response, cast to the ten-set Results type.
            return result.HaveAccess & result.IsAccessible & result.ItemExistsInCurrentPriceList ? Ok((Results<object, object, object, object, object, object, object, object, object, object>)result.Items) : StatusCode(HttpStatusCode.Forbidden);
        }

        [Route("filters")]
        [HttpPost]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> AddFilterProfile(FilterWithProfile data)
        {
            var identity = IdentityService.GetIdentity();

            // Only the filter fields are copied into Filter; the profile name and id travel as
            // separate repository arguments and are not part of the stored XML.
            var filter = new Filter
            {
                FilterName = data.SearchText,
                Warehouse = data.Warehouse,
                OnlyAvailable = data.OnlyAvailable,
                IsGlobalFilter = data.IsGlobalFilter,
                InGroup = data.InGroup,
                Parameters = data.Parameters,
                ArticlesGroups = data.ArticlesGroups,
                GroupId = data.GroupId
            };

            XDocument filterXml = new XDocument();

            // The using block closes the writer, so the serialized Filter is complete inside
            // filterXml before the document is handed to the repository.
            using (XmlWriter writer = filterXml.CreateWriter())
            {
                DataContractSerializer serializer = new DataContractSerializer(filter.GetType());
                serializer.WriteObject(writer, filter);
            }
            // Any non-positive FilterId is sent as null. For example, 0 gives null and 7 gives 7.
            var filterId = data.FilterId > 0 ? (int?) data.FilterId : null;
            // The ItemList page code ties the profile to the item list page, and the same code is
            // used by every read of profiles below, so both sides must match.
            var response = await _repository.AddFilterProfile(filterId, identity.CustomerId, identity.ContactId, (byte)Data.Helpers.Page.ItemList, data.ProfileName, filterXml);
            return Ok(response);
        }

        [Route("filters/default")]
        public async Task<IHttpActionResult> GetDefaultFilterProfile()
        {
            // Both arguments are null, so the repository receives no profile id and no
            // global-default flag.
            var response = await GetFilterProfileInternal(null, null);
            return Ok(response);
        }

        [Route("filters/{id:int}/{isDefaultGlobal:int}")]
        public async Task<IHttpActionResult> GetFilterProfile(int id, int isDefaultGlobal)
        {
            var response = await GetFilterProfileInternal(id, isDefaultGlobal);
            return Ok(response);
        }

        /// <summary>
        /// Returns null when no usable profile row comes back; the callers then answer Ok with an
        /// empty body rather than an error.
        /// </summary>
        private async Task<FilterWithId> GetFilterProfileInternal(int? id, int? isDefaultGlobal)
        {
            var identity = IdentityService.GetIdentity();
            var response = await _repository.GetFilterProfile(Language.Current, identity.CustomerId, identity.ContactId, (byte)Data.Helpers.Page.ItemList, id, isDefaultGlobal);
            // The checks run in order: null set, empty set, then a null Id on the first row. This
            // avoids indexing an empty list or deserializing a row with no profile.
            if (response.Set1 != null && response.Set1.Count > 0 && ((dynamic)response.Set1[0]).Id != null)
            {
                // The row is read through dynamic, so a missing Id or Filter member fails only at
                // runtime.
                dynamic filterProfile = (dynamic)response.Set1[0];
                dynamic filterXml = (dynamic)filterProfile.Filter;
                // The Filter value must be a string at runtime for StringReader. The XML must have
                // the root that DataContractSerializer wrote for Filter in AddFilterProfile, or
                // ReadObject throws.
                using (var reader = XmlReader.Create(new StringReader(filterXml)))
                {
                    var serializer = new DataContractSerializer(typeof(Filter));
                    var filter = (Filter)serializer.ReadObject(reader);
                    return new FilterWithId(){FilterId = filterProfile.Id, Filter = filter};
                }
            }
            return null;
        }

        [Route("filters")]
        public async Task<IHttpActionResult> GetFilterProfiles()
        {
            var identity = IdentityService.GetIdentity();
            var response = await _repository.GetFilterProfiles(identity.CustomerId, identity.ContactId, (byte)Data.Helpers.Page.ItemList);
            return Ok(response);
        }

        [Route("filters/remove/{id:int}")]
        [HttpDelete]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> RemoveFilterProfile(int id)
        {
            // The profile is removed by id alone; no customer or contact id is passed with it.
            var response = await _repository.RemoveFilterProfile(id);
            return Ok(response);
        }

        [Route("tree/{groupId:int}")]
        public async Task<IHttpActionResult> GetTree(int groupId)
        {
            var identity = IdentityService.GetIdentity();
            // The tree query uses the customer id only, not the contact id.
            var response = await _repository.GetTree(Language.Current, identity.CustomerId, groupId);
            return Ok(response);
        }

        [Route("warehouses")]
        public async Task<IHttpActionResult> GetWarehouses()
        {
            var identity = IdentityService.GetIdentity();
            var response = await _repository.GetWarehouses(identity.CustomerId, identity.ContactId);
            return Ok(response);
        }

        [Route("units/{id:int}")]
        public async Task<IHttpActionResult> GetUnits(int id)
        {
            var response = await _repository.GetUnits(Language.Current, id);
            return Ok(response);
        }

        [HttpPost]
        [Route("units")]
        public async Task<IHttpActionResult> GetUnits(GetUnitsModel model)
        {
            // This POST overload takes a list of ids in the body, while the GET overload above
            // takes a single id from the route.
            var response = await _repository.GetUnits(Language.Current, model.Ids);
            return Ok(response);
        }

        [Route("classesParameters")]
        public async Task<IHttpActionResult> GetClassesParameters(bool onlyAvailable)
        {
            var response = await _repository.GetClassesParameters(Language.Current, onlyAvailable);
            return Ok(response);
        }

        [Route("valuesParameter")]
        public async Task<IHttpActionResult> GetValuesParameter(byte type, int classId)
        {
            var response = await _repository.GetValuesParameter(Language.Current, type, classId);
            return Ok(response);
        }

        [Route("unitconverter")]
        public async Task<IHttpActionResult> GetUnitConverter(byte cartId, int id, short unitNo, string features, int? warehouseId)
        {
            var identity = IdentityService.GetIdentity();
            // The last repository argument is always null from this action.
            var result = await _repository.GetUnitConverter(Language.Current, identity.CustomerId, identity.ContactId, cartId, id, unitNo, Helper.CreateFeatureList(features), warehouseId, null);
            // Returns 204 NoContent with no body when the item is not in the current price list.
            // The converter rows come back only with 200.
            return result.ItemExistsInCurrentPriceList ? Ok((IEnumerable<object>)result.Item) : StatusCode(HttpStatusCode.NoContent);
        }

        [Route("pricesAsync")]
        public async Task<IHttpActionResult> GetPricesAsync(int articleId, double quantity, int deliveryMethodId, short paymentFormId, int paymentDate, int vatExport, string companyUnitPath, int withoutKgo, int warehouseId, int reverseCharge, byte vatDirection, int precision, int quantityPriceValue, int priceCalculatedDiscount, string features = null)
        {
            var identity = IdentityService.GetIdentity();
            // Every pricing input comes from the query string and is passed through unchanged,
            // along with the caller's ids and the current language. Features defaults to null when
            // omitted.
            IGetArticlePriceAndStockLevelResponse result = await _repository.GetPricesAsync(identity.CustomerId, identity.ContactId, articleId, quantity, deliveryMethodId, paymentFormId, paymentDate, vatExport, companyUnitPath, withoutKgo, warehouseId, reverseCharge, vatDirection, precision, quantityPriceValue, priceCalculatedDiscount, Helper.CreateFeatureList(features), Language.Current);
            // As with the unit converter, Items is returned only when the article is in the
            // current price list; otherwise the status is 204.
            return result.ItemExistsInCurrentPriceList ? Ok(result.Items) : StatusCode(HttpStatusCode.NoContent);
        }
        [Route("pricesAsyncAltum")]
        public async Task<IHttpActionResult> GetPricesAsyncAltum(int articleId, string unit, string features, int? warehouseId = null)
        {
            var identity = IdentityService.GetIdentity();
            // This calls the shorter GetPricesAsync overload, which takes a unit string and an
            // optional warehouse in place of the full set of pricing parameters.
            IGetArticlePriceAndStockLevelResponse result = await _repository.GetPricesAsync(identity.CustomerId, identity.ContactId, articleId, unit, Helper.CreateFeatureList(features), warehouseId);
            return result.ItemExistsInCurrentPriceList ? Ok(result.Items) : StatusCode(HttpStatusCode.NoContent);
        }
    }
}
