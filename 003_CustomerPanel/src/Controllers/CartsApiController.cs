using System;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using CustomerPanel.Data.Extensions;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Library;
using CustomerPanel.Data.Repositories.Concrete;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Infrastructure.Article.Request.Concrete;
using CustomerPanel.Data.Infrastructure.Article.Responses;
using CustomerPanel.Data.Helpers.Interfaces;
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
        private readonly ICartRepository _repository;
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

            var result = await _repository.GetCartsSummary(identity.CustomerId, identity.ContactId);
            return Ok(result);
        }


        [Route]
        public async Task<IHttpActionResult> Get(string filter, byte id, byte selectedDocument, int skip, int top)
        {
            var identity = IdentityService.GetIdentity();

            filter = filter ?? string.Empty;

            var result = await _repository.GetCartDetails(Language.Current,
                identity.CustomerId, identity.ContactId,
                filter, id, selectedDocument, false, skip, top);

            return Ok(result);
        }


        [Route("addToCart")]
        [HttpPost]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> AddToCart(CartItems data)
        {

            var identity = IdentityService.GetIdentity();

            if (data.DocumentId == null || data.DocumentId == 0)
            {
                switch (data.Type)
                {
                    case 0:
                        data.DocumentId = identity.B2BArticleDocId;
                        break;
                    case 2:
                        data.DocumentId = identity.B2BSetDefinitionDocId;
                        break;
                    case 3:
                        data.DocumentId = identity.B2BServiceDocId;
                        break;
                }
            }


            CheckArticlesPermissionsResponse permissionsResult = await _repository.CheckArticlesPermissions(identity.CustomerId, identity.ContactId, data.ArticleId, data.Type);

            if (MachineResponse.DidCheckArticlesPermissionsSucess(permissionsResult))
            { 
                data.Price = await _repository.GiveProperPrice(data.ArticleId, identity.ContactId, identity.CustomerId, data.CurrencyId, data.Quantity, data.Type, data.UseQuantityDiscount);

                if (data.Price != null)
                {
                    string errmsg;
                    Results<object> result = await _repository.AddToCart(
                        identity.CustomerId,
                        identity.ContactId,
                        data.CurrencyId,
                        data.CartId,
                        data.ArticleId,
                        data.DocumentId.Value,
                        data.ActiveBatch,
                        data.Description,
                        data.ClassId,
                        data.Price.Value,
                        data.Type,
                        data.Quantity,
                        out errmsg);

                    return Ok(result);

                }
                else
                {
                    return Conflict();
                }
            }
            else
            {
                return CustomerPanel.Infrastructure.ConfigHelper.GetHttpErrorResponseMessage(permissionsResult.ErrorCode, permissionsResult.ErrorMsg);
            }

        }


        [Route("addManyToCart")]
        [HttpPost]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> AddManyToCart(List<CartItems> data)
        {
            var identity = IdentityService.GetIdentity();
            if (data.IsNotNullOrEmpty())
            {
                foreach (CartItems item in data)
                {
                    item.DocumentId = item.Type == 0? identity.B2BArticleDocId: identity.B2BSetDefinitionDocId;

                    decimal? price = await _repository.GiveProperPrice(item.ArticleId, identity.ContactId, identity.CustomerId,
                        item.CurrencyId, item.Quantity, item.Type, item.UseQuantityDiscount);

                    if (price != null)
                    {
                        Results<object> result = await _repository.AddToCart(identity.CustomerId,
                            identity.ContactId, item.CurrencyId, item.CartId, item.ArticleId, item.DocumentId,
                            item.ActiveBatch, item.Description, item.ClassId, price, item.Type, item.Quantity);
                    }
                }

                return Ok();
            }

            return Conflict();
        }


        [Route("copyToCart")]
        [HttpPost]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> AddToCart(PageParameters data)
        {
            var identity = IdentityService.GetIdentity();

            string responseFrom;

            switch (data.SelectedYear)
            {
                case 2:
                    responseFrom = "RealizedOrders";
                    break;

                case 1:
                    responseFrom = "RevRealizedOrders";
                    break;

                default:

                    switch (data.SelectedDocument)
                    {
                        case 0:
                            responseFrom = "Orders";
                            break;

                        case 1:
                            responseFrom = "Offers";
                            break;

                        default:
                            responseFrom = "SalesInvoices";
                            break;
                    }

                    break;
            }

            dynamic filters = new InsightModelExpando();
            if (TypeHelper.IsValidCopyFromId(data.CopyCartId))
            {
                filters.cartId = data.CopyCartId.Value;
                filters.cartLink = data.SelectedCart;
            }
            else
            {
                filters.documentId = data.CopyFromId;
                filters.cartLink = 0;
            }
            
            filters.deliveryId = data.AlternativeAddressId;

            var query = new CartItemsWithQueryRequest();
            query.BuildForSingle(identity.CustomerId,
                identity.ContactId,
                0,
                1,
                0,
                0,
                null,
                responseFrom,
                (int)Language.Current,
                data.CartId,
                data.SelectedDocument,
                filters);

            var items = await _repository.AutoCompleteCard(query);

          
            if (items.Set1.Count == 0)
            {
                ErrorInfo existingError = items.Set2.Get<ErrorInfo>();

                if (existingError != null)
                {
                    return InternalServerError(new InvalidOperationException(existingError.ErrorMessage));
                }

                return InternalServerError();
            }
            

            dynamic final = new ExpandoObject();

            final.itemData = new InsightModelExpando();

            final.itemData.HeaderId = data.CartId;
            final.itemData.CustomerId = identity.CustomerId;
            final.itemData.ContactId = identity.ContactId;
            final.itemData.AddressId = data.AlternativeAddressId;

            final.itemData.DocumentId = identity.B2BArticleDocId;


            foreach (dynamic item in items.Set1)
            {
                item.Type = Models.Enums.AddToCartMode.Article; //0 - article
                final.itemData.Type = item.Type;

                final.itemData.ArticleId = item.ArticleId;
                final.itemData.Quantity = item.Quantity;
                final.itemData.UseQuantityDiscount = item.UseQuantityDiscount;
                final.itemData.ActiveBatch = item.ActiveBatch;
                final.itemData.Description = item.Description;
                final.itemData.ClassId = item.ClassId;

                CheckArticlesPermissionsResponse permissionsResult = await _repository.CheckArticlesPermissions(identity.CustomerId, identity.ContactId, item.ArticleId, item.Type);

                if (MachineResponse.DidCheckArticlesPermissionsSucess(permissionsResult))
                {
                    final.itemData.Price = await _repository.GiveProperPrice(item.ArticleId, identity.ContactId,
                        identity.CustomerId, item.CurrencyId, item.Quantity, item.Type,
                        item.UseQuantityDiscount);

                    //this specific type define object that is copied like as set etc 
                    switch (item.ObjectType)
                    {
                        case 8:
                            final.itemData.Type = item.Type = Models.Enums.AddToCartMode.Set; //2 - set
                            final.itemData.ClassId = item.ClassId;
                            break;

                        case 18:
                            final.itemData.Type = item.Type = Models.Enums.AddToCartMode.Service; //3 - service
                            break;
                    }

                    await _repository.AddToCart(identity.CustomerId, identity.ContactId, item.CurrencyId, data.CartId,
                        item.ArticleId, item.DocumentId, item.ActiveBatch, item.Description, item.ClassId,
                        final.itemData.Price, item.Type, item.Quantity);

                    //log event information in cart
                    await
                        _repository.LogEventInfoInCart((decimal)item.Quantity, item.ArticleId,
                            HttpContext.Current.Request.UserHostAddress);
                }
            }

            await _repository.CopyAttributes(1, data.CartId, 0);
            await _repository.SetProperCartProductCompleteness(1, data.CartId, 0);

            return this.Ok(final);
        }


        [Route("attributeChanged")]
        [HttpPut]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> UpdateAttribute(AttributeData data)
        {
            if (data.Type == 7 && data.ApplicationId == 0 && !string.IsNullOrEmpty(data.Value))
            {
                DateTime startDate = new DateTime(1800, 12, 28);
                TimeSpan oDifference = Convert.ToDateTime(data.Value) - startDate;
                data.Value = oDifference.Days.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (data.Type == 7 && data.ApplicationId == 1 && !string.IsNullOrEmpty(data.Value))
            {
                DateTime date = Convert.ToDateTime(data.Value);
                data.Value = date.ToShortDateString();
            }
            await _repository.UpdateAttribute(data.HeaderId, data.ItemId, data.AttributeClassId, data.Value,
                data.DocumentId);
            return Ok();
        }


        [Route("addToCartWithSummary")]
        [HttpPost]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> AddToCartWithSummary(CartItems data)
        {
            await this.AddToCart(data);


            var identity = IdentityService.GetIdentity();

            IEnumerable<dynamic> result = await _repository.GetCartsSummary(identity.CustomerId, identity.ContactId);

            return Ok(result);
        }


        [Route("{id}")]
        [HttpDelete]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> RemoveCart(byte id)
        {
            var identity = IdentityService.GetIdentity();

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
            return items.Set1.Count == 0;
        }


        [Route("importFromCsv/{id:int}")]
        [HttpPost]
        public async Task<IHttpActionResult> ImportFromCsv(int id)
        {
            var identity = IdentityService.GetIdentity();

            Stream data = HttpContext.Current.Request.InputStream;

            var permissionResponse = await _repository.CheckCartImportPermission(identity.CustomerId, identity.ContactId, identity.CustomerGroupId);

            if (!permissionResponse.Value)
            {
                throw new DalnerixB2BException("Contact has not permission to import products to cart.");
            }

            ImportFromFileStreamResponse response = await _cartImporter.ImportFromFileStream(data, id, (int)Language.Current, identity.CustomerId, identity.ContactId);

            return Ok(response);
        }


        [Route("maxCartCount")]
        [HttpGet]
        public IHttpActionResult MaxCartCount()
        {
            var number = Convert.ToInt32(ConfigurationManager.AppSettings["CartCount"]);

            return Ok(number);
        }
    }
}
