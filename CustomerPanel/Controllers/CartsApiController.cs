/*
 * Serves cart HTTP endpoints under api/Carts, with the rest of the partial class in the other
 * controller files. Most actions read the signed-in identity and pass its customer and contact ids
 * to the injected cart repository, then return its result unchanged as 200. UpdateAttribute and
 * UpdateCartItem first look up the contact's own carts or item and answer 403 when the target is
 * not found, before anything is written. The two injected dependencies are the only state shared
 * between requests. CSV import goes through a separate importer after a permission check, and
 * MaxCartCount reads configuration without touching the repository.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Infrastructure.Article.Responses;
using CustomerPanel.Data.Security;
using CustomerPanel.Infrastructure;
using CustomerPanel.Models;
using CustomerPanel.Models.Cart;
using Insight.Database;
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Abstract;
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Concrete;

namespace CustomerPanel.Controllers
{
    [RoutePrefix("api/Carts")]
    public partial class CartsApiController : ApiController
    {
        /// <summary>
        /// Shared by the actions across the partial class, including AddCart, Post and AddCartItems
        /// in the other files.
        /// </summary>
        private readonly ICartRepository _repository;
        /// <summary>
        /// Only ImportFromCsv uses this.
        /// </summary>
        private readonly ICartImporter _cartImporter;

        public CartsApiController(ICartRepository repository, ICartImporter cartImporter)
        {
            _repository = repository;
            _cartImporter = cartImporter;
        }
       

        /// <summary>
        /// Returns count of products and prise in all carts.
        /// </summary>
        [Route]
        public async Task<IHttpActionResult> Get()
        {
            var identity = IdentityService.GetIdentity();

            // Returns one row per cart of the contact; UpdateAttribute reuses the same call to
            // check that a HeaderId belongs to this contact.
            var result = await _repository.GetCartsSummary(identity.CustomerId, identity.ContactId);
            return Ok(result);
        }


        [Route]
        public async Task<IHttpActionResult> Get(string filter, byte id, byte selectedDocument, int skip, int top)
        {
            var identity = IdentityService.GetIdentity();

            // A missing query value arrives as null and is replaced with an empty string before
            // the repository call.
            filter = filter ?? string.Empty;

            var result = await _repository.GetCartDetails(Language.Current,
                identity.CustomerId, identity.ContactId,
                filter, id, selectedDocument, false, skip, top);

            return Ok(result);
        }


        [Route("attributeChanged")]
        [HttpPut]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> UpdateAttribute(AttributeData data)
        {
            // Only the header of one of the contact's own carts is changed.
            var identity = IdentityService.GetIdentity();
            // Each summary row is read as a dictionary and its HeaderId compared as an int; when
            // no cart matches, the request ends with 403 and no attribute is written.
            if (!(await _repository.GetCartsSummary(identity.CustomerId, identity.ContactId)).Any(c => Convert.ToInt32(((IDictionary<string, object>)c)["HeaderId"]) == data.HeaderId))
                return StatusCode(HttpStatusCode.Forbidden);

            // For Type 7 with a non-empty value, the value is parsed as a date in the current
            // culture and rewritten in a form that depends on the application; an unparsable value
            // throws here, before the update.
            if (data.Type == 7 && data.ApplicationId == (int)ApplicationType.XL && !string.IsNullOrEmpty(data.Value))
            {
                DateTime startDate = new DateTime(1800, 12, 28);
                TimeSpan oDifference = Convert.ToDateTime(data.Value) - startDate;
                // XL stores the whole number of days since 28 December 1800 in invariant digits,
                // so 29 December 1800 becomes "1" and 1 January 1801 becomes "4"; a time of day is
                // dropped because Days counts only complete days.
                data.Value = oDifference.Days.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (data.Type == 7 && data.ApplicationId == (int)ApplicationType.Altum && !string.IsNullOrEmpty(data.Value))
            {
                DateTime date = Convert.ToDateTime(data.Value);
                // Altum gets the date back as a short date string in the current culture's format.
                data.Value = date.ToShortDateString();
            }
            await _repository.UpdateAttribute(data.HeaderId, data.ItemId, data.AttributeClassId, data.Value,
                data.DocumentId);
            return Ok();
        }


        [Route("{id}")]
        [HttpDelete]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> RemoveCart(byte id)
        {
            var identity = IdentityService.GetIdentity();

            // The repository's boolean is sent as the body even when it is false, so the status
            // stays 200.
            bool resoult = await _repository.RemoveCart(identity.CustomerId, identity.ContactId, id);

            return Ok(resoult);
        }

        [Route("removeCartItem")]
        [HttpDelete]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> RemoveCartItem(string filter, byte cartId, int itemId, int skip, int top)
        {
            var identity = IdentityService.GetIdentity();

            filter = filter ?? string.Empty;

            // Besides removing the item, the same call takes filter, skip and top, so the result
            // is the updated cart page.
            var results = await _repository.RemoveCartItem(Language.Current, identity.CustomerId, identity.ContactId, filter, cartId, itemId, skip, top);

            return Ok(results);
        }


        [Route("paymentForms/{cartId:int}")]
        public async Task<IHttpActionResult> GetPaymentForms(byte cartId)
        {
            var identity = IdentityService.GetIdentity();

            IEnumerable<dynamic> result = await _repository.GetPaymentForms(Language.Current, identity.CustomerId, identity.ContactId, cartId);

            return Ok(result);
        }


        [Route("shippingAddresses/{cartId:int}")]
        public async Task<IHttpActionResult> GetShippingAddresses(byte cartId)
        {
            var identity = IdentityService.GetIdentity();

            IEnumerable<dynamic> results = await _repository.GetShippingAddresses(identity.CustomerId, identity.ContactId, cartId);

            return Ok(results);
        }


        [Route("deliveryMethods/{cartId:int}")]
        public async Task<IHttpActionResult> GetDeliveryMethods(byte cartId)
        {
            var identity = IdentityService.GetIdentity();

            IEnumerable<dynamic> results = await _repository.GetDeliveryMethods(Language.Current, identity.CustomerId, identity.ContactId, cartId);

            return Ok(results);
        }


        [Route("cartItemDetails")]
        public async Task<IHttpActionResult> GetCartItemDetails(byte cartId, int itemId)
        {
            var identity = IdentityService.GetIdentity();

            Results<dynamic, dynamic, dynamic> result = await _repository.GetCartItemDetails(Language.Current, identity.CustomerId, identity.ContactId, cartId, itemId);

            return Ok(result);
        }


        [Route("updateCartHeader")]
        [HttpPut]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> UpdateCartHeader(UpdateCartHeaderData data)
        {
            var identity = IdentityService.GetIdentity();

            // A null string leaves the date null; any other string is parsed in the current
            // culture, and an unparsable one throws before the repository is called.
            DateTime? receiptDate = data.ReceiptDate != null ? DateTime.Parse(data.ReceiptDate) : (DateTime?)null;
            DateTime? paymentDate = data.PaymentDate != null ? DateTime.Parse(data.PaymentDate) : (DateTime?)null;

            IEnumerable<Results<dynamic, dynamic, dynamic>> result = await _repository.UpdateCartHeader(
                identity.CustomerId,
                identity.ContactId,
                data.CartId,
                data.Skip,
                data.Take,
                data.ChangedField,
                data.AddressId,
                data.CompletionEntirely,
                receiptDate,
                data.Description,
                data.DescriptionSI,
                data.DeliveryMethod,
                data.SourceNumber,
                data.SourceNumberSI,
                data.PaymentFormId,
                paymentDate,
                data.WarehouseId);

            return Ok(result);
        }


        [Route("updateCartItem")]
        [HttpPut]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> UpdateCartItem(UpdateCartItemData data)
        {
            // Only an item of one of the contact's own carts is changed.
            var identity = IdentityService.GetIdentity();
            // Item details come back only for an item in one of this contact's carts, so an empty
            // first set means the item is not theirs and the request ends with 403.
            if ((await _repository.GetCartItemDetails(Language.Current, identity.CustomerId, identity.ContactId, data.CartId, data.ItemId)).Set1.Count == 0)
                return StatusCode(HttpStatusCode.Forbidden);

            // This call receives only the item id, so the check above is what ties the change to
            // the signed-in contact.
            await _repository.UpdateCartItem(data.ItemId, data.Features, data.Description);
            return Ok();
        }


        [Route("updateItemQuantity")]
        [HttpPut]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> UpdateItemQuantity(UpdateCartItemData data)
        {
            var identity = IdentityService.GetIdentity();

            Results<dynamic, dynamic, dynamic, dynamic> results = await _repository.UpdateItemQuantity(identity.CustomerId, identity.ContactId, data.CartId, data.ItemId, data.Quantity);

            return Ok(results);
        }


        [Route("exceededStates/{cartId:int}")]
        public async Task<IHttpActionResult> GetCartItemsWithExceededStates(byte cartId)
        {
            var identity = IdentityService.GetIdentity();

            var results = await _repository.GetCartItemsWithExceededStates(Language.Current, identity.CustomerId, identity.ContactId, cartId);

            return Ok(results);
        }


        [Route("checkUnits")]
        public async Task<IHttpActionResult> GetCheckUnits(byte cartId, int documentTypeId)
        {
            var identity = IdentityService.GetIdentity();

            Results<dynamic> results = await _repository.CheckUnits(identity.CustomerId, identity.ContactId, cartId, documentTypeId);

            return Ok(results);
        }


        [Route("documentAttributes")]
        public async Task<IHttpActionResult> GetDocumentAttributes(int headerId, byte cartId, byte documentId, int itemId)
        {
            var identity = IdentityService.GetIdentity();
            Results<dynamic> result = await _repository.GetDocumentAttributes(headerId, Language.Current, identity.CustomerId, identity.ContactId, cartId, documentId, itemId);
            return Ok(result);
        }


        private static bool NoElementsToCopy(Results<dynamic, dynamic> items)
        {
            // AddCart uses this right after loading the source articles; an empty first set means
            // there is nothing to copy.
            return items.Set1.Count == 0;
        }


        [Route("importFromCsv/{id:int}")]
        [HttpPost]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> ImportFromCsv(int id)
        {
            var identity = IdentityService.GetIdentity();

            // The CSV is read straight from the raw request body rather than bound to a parameter.
            Stream data = HttpContext.Current.Request.InputStream;

            var permissionResponse = await _repository.CheckCartImportPermission(identity.CustomerId, identity.ContactId, identity.CustomerGroupId);

            // Without permission an exception is thrown instead of a 403 result, and the stream is
            // never read.
            if (!permissionResponse.Value)
            {
                throw new DalnerixB2BException("Contact has not permission to import products to cart.");
            }

            // The importer receives the current language as its int value together with the route
            // id of the target cart.
            ImportFromFileStreamResponse response = await _cartImporter.ImportFromFileStream(data, id, (int)Language.Current, identity.CustomerId, identity.ContactId);

            return Ok(response);
        }


        [Route("maxCartCount")]
        [HttpGet]
        public IHttpActionResult MaxCartCount()
        {
            // A missing CartCount setting yields null, which Convert.ToInt32 turns into 0; a
            // non-numeric value throws FormatException.
            var number = Convert.ToInt32(ConfigurationManager.AppSettings["CartCount"]);

            return Ok(number);
        }
    }
}
