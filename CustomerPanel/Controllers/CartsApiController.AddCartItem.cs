/*
 * Adds an article to the signed-in customer's cart through a POST endpoint. It first checks
 * permission for the article, then reads one row of discount and pricing settings for the
 * customer, contact, cart and article. Next it adds a cart header, rescales the quantity and adds
 * the item. That row's CalculateDiscount flag chooses between the long AddCartHeader and
 * AddCartItems overloads, which pass that row's pricing fields, and the short overloads; a
 * FromQuote value also forces the short item call. The header result supplies HeaderId and VAT
 * values to the item call, so the header must be added first.
 */
using CustomerPanel.Data.DatabaseAdditionalTypes;
using CustomerPanel.Data.Infrastructure.Article.Responses;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.Infrastructure;
using CustomerPanel.Models.Cart;
using CustomerPanel.Models.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Resources;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.UI;

namespace CustomerPanel.Controllers
{
    public partial class CartsApiController : ApiController
    {
        /// <summary>
        /// Returns 403 when the permission check fails; otherwise returns 200 with whatever
        /// AddCartItems returned.
        /// </summary>
        public async Task<IHttpActionResult> Post(CartItems data)
        {
            var identity = IdentityService.GetIdentity();
            // The article is checked alone, wrapped in a list with a null cart position.
            var permissions = await _repository.CheckArticlesPermissions(new List<ArticleWithCartPosition>
            {
                new ArticleWithCartPosition(null, data.ArticleId)
            });
            if (!permissions.Success)
                return StatusCode(HttpStatusCode.Forbidden);
            var discount = await _repository.CheckDiscount(identity.CustomerId, identity.ContactId, data.Id, data.ArticleId, data.CalculateDiscount, data.UnitDefault);
            // Only the first row of the discount result is read, both here and in every later
            // lookup.
            var calculateDiscount = Convert.ToBoolean(discount.Set1[0]["CalculateDiscount"]);
            dynamic header;
            if (calculateDiscount)
            {
                // The discount branch takes delivery, payment, VAT and company-unit values from
                // the discount row instead of from the request.
                header = await _repository.AddCartHeader(identity.CustomerId, identity.ContactId, data.Id, data.WarehouseId,
                    Convert.ToInt32(discount.Set1[0]["DeliveryMethodId"]),
                    Convert.ToInt16(discount.Set1[0]["PaymentFormId"]),
                    Convert.ToInt32(discount.Set1[0]["PaymentDate"]),
                    Convert.ToInt32(discount.Set1[0]["VatExport"]),
                    discount.Set1[0]["CompanyUnitPath"].ToString(),
                    Convert.ToByte(discount.Set1[0]["VatDirection"]));
            }
            else
            {
                // Without discount calculation, only the request's FromQuote value is passed
                // beyond the identity, cart and warehouse.
                header = await _repository.AddCartHeader(identity.CustomerId, identity.ContactId, data.Id, data.WarehouseId, data.FromQuote);
            }

            if (!data.FromQuote.HasValue)
            {
                // Quote items keep their quantity; others are scaled by Numerator/Denominator,
                // multiplying first, so 6 with 1/2 gives 6*1/2 = 3.
                data.Quantity = data.Quantity * Convert.ToInt32(discount.Set1[0]["Numerator"]) / Convert.ToInt32(discount.Set1[0]["Denominator"]);
            }

            dynamic itemId;
            // The long overload runs only when the discount is calculated and the item is not from
            // a quote.
            if (calculateDiscount && !data.FromQuote.HasValue)
            {
                itemId = await _repository.AddCartItems(CustomerPanel.Infrastructure.Language.Current,
                    Convert.ToInt32(header.Set1[0]["HeaderId"]),
                    identity.CustomerId,
                    data.ArticleId,
                    data.Quantity,
                    Convert.ToInt16(discount.Set1[0]["BasePriceNo"]),
                    header.Set1[0]["VatDirection"].ToString(),
                    Convert.ToByte(header.Set1[0]["VatExport"]),
                    discount.Set1[0]["Currency"].ToString(),
                    CustomerPanel.Infrastructure.Helper.CreateFeatureList(data.Features),
                    data.FromQuote,
                    data.UnitDefault,
                    Convert.ToInt32(discount.Set1[0]["DeliveryMethodId"]),
                    Convert.ToInt16(discount.Set1[0]["PaymentFormId"]),
                    Convert.ToInt32(discount.Set1[0]["PaymentDate"]),
                    Convert.ToDouble(discount.Set1[0]["PurchasePrice"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)),
                    discount.Set1[0]["CompanyUnitPath"].ToString(),
                    Convert.ToInt32(discount.Set1[0]["WithoutKgo"]),
                    Convert.ToInt32(discount.Set1[0]["WarehouseId"]),
                    Convert.ToInt32(discount.Set1[0]["ReverseCharge"]),
                    Convert.ToByte(discount.Set1[0]["VatDirection"]),
                    Convert.ToInt32(discount.Set1[0]["Precision"]),
                    Convert.ToInt32(discount.Set1[0]["QuantityPriceValue"]),
                    Convert.ToInt32(discount.Set1[0]["PriceCalculatedDiscount"]),
                    0, 0, 0);
            }
            else
            {
                // This overload also takes the request's ItemId, and passes nulls, zeros and an
                // empty string where the long overload uses discount-row values.
                itemId = await _repository.AddCartItems(CustomerPanel.Infrastructure.Language.Current,
                    Convert.ToInt32(header.Set1[0]["HeaderId"]),
                    data.ItemId,
                    identity.CustomerId,
                    data.ArticleId,
                    data.Quantity,
                    Convert.ToInt16(discount.Set1[0]["BasePriceNo"]),
                    null,
                    header.Set1[0]["VatDirection"].ToString(),
                    Convert.ToByte(header.Set1[0]["VatExport"]),
                    discount.Set1[0]["Currency"].ToString(),
                    0, 0, 0, 0,
                    null,
                    CustomerPanel.Infrastructure.Helper.CreateFeatureList(data.Features),
                    data.FromQuote,
                    data.UnitDefault,
                    string.Empty);
            }
            return Ok(itemId);
        }

    }
}
