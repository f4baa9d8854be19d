/*
 * Adds a batch of articles to the signed-in customer's cart and reports success or failure for
 * each one. All articles are first checked for permission together, and the whole batch is refused
 * if that check fails. Each item then goes through the same steps in order: a discount check,
 * creating or getting a cart header, adjusting the quantity, and inserting the line. The values
 * the header and line calls need come from the first row of the discount check and header results.
 */
namespace CustomerPanel.Controllers
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web.Http;
    using System.Net;

    using CustomerPanel.Data.Model;
    using CustomerPanel.Data.Repositories.Interfaces;
    using CustomerPanel.Data.Security;
    using CustomerPanel.Infrastructure;
    using CustomerPanel.Models.Cart;
    using CustomerPanel.Data.Helpers;

    using CustomerPanel.Data.DatabaseAdditionalTypes;
    #endregion

    public partial class CartsApiController : ApiController
    {
        [HttpPost]
        [Route("items")]
        public async Task<IHttpActionResult> AddCartItems(List<CartItems> data)
        {
            // The customer and contact ids from this identity scope every repository call below,
            // so the request body never chooses whose cart is changed.
            var identity = IdentityService.GetIdentity();
            var result = new List<AddItemResult>();
            // The cart position is null because this check covers articles only. If any article
            // fails, the whole batch gets 403 and no header or line is written.
            var ids = data.Select(x => new ArticleWithCartPosition(null, x.ArticleId)).ToList();
            var permissions = await _repository.CheckArticlesPermissions(ids);
            if (!permissions.Success)
            {
                return StatusCode(HttpStatusCode.Forbidden);
            }

            for (int i = 0; i < data.Count; i++)
            {
                // The discount check and the header call sit outside the try block. An exception
                // there ends the whole request, but lines already added for earlier items are
                // kept.
                dynamic discountCheck = await _repository.CheckDiscount(identity.CustomerId, identity.ContactId, data[i].Id, data[i].ArticleId, data[i].CalculateDiscount, data[i].UnitDefault);
                // This flag picks the header call. Together with FromQuote it also picks which
                // AddCartItems overload runs.
                var calculateDiscount = Convert.ToBoolean(discountCheck.Set1[0]["CalculateDiscount"]);

                dynamic header;

                if (calculateDiscount)
                {
                    header = await _repository.AddCartHeader(identity.CustomerId, identity.ContactId, data[i].Id, data[i].WarehouseId,
                        Convert.ToInt32(discountCheck.Set1[0]["DeliveryMethodId"]),
                        Convert.ToInt16(discountCheck.Set1[0]["PaymentFormId"]),
                        Convert.ToInt32(discountCheck.Set1[0]["PaymentDate"]),
                        Convert.ToInt32(discountCheck.Set1[0]["VatExport"]),
                        discountCheck.Set1[0]["CompanyUnitPath"].ToString(),
                        Convert.ToByte(discountCheck.Set1[0]["VatDirection"]));
                }
                else
                {
                    // Without a discount calculation, the header needs only the request's own
                    // values plus FromQuote. Delivery, payment and VAT settings are not passed.
                    header = await _repository.AddCartHeader(identity.CustomerId, identity.ContactId, data[i].Id, data[i].WarehouseId, data[i].FromQuote);
                }

                try
                {
                    // Quote items keep the quantity they were sent with. Other items are converted
                    // with the ratio from the discount check, multiplying before dividing: 10 × 3
                    // / 2 gives 15.
                    if (!data[i].FromQuote.HasValue)
                    {
                        data[i].Quantity = data[i].Quantity * Convert.ToInt32(discountCheck.Set1[0]["Numerator"]) / Convert.ToInt32(discountCheck.Set1[0]["Denominator"]);
                    }

                    dynamic response;

                    if (calculateDiscount && !data[i].FromQuote.HasValue)
                    {
                        response = await _repository.AddCartItems(Language.Current,
                            Convert.ToInt32(header.Set1[0]["HeaderId"]),
                            identity.CustomerId,
                            data[i].ArticleId,
                            data[i].Quantity,
                            Convert.ToInt16(discountCheck.Set1[0]["BasePriceNo"]),
                            header.Set1[0]["VatDirection"].ToString(),
                            Convert.ToByte(header.Set1[0]["VatExport"]),
                            discountCheck.Set1[0]["Currency"].ToString(),
                            Helper.CreateFeatureList(data[i].Features),
                            data[i].FromQuote,
                            data[i].UnitDefault,
                            Convert.ToInt32(discountCheck.Set1[0]["DeliveryMethodId"]),
                            Convert.ToInt16(discountCheck.Set1[0]["PaymentFormId"]),
                            Convert.ToInt32(discountCheck.Set1[0]["PaymentDate"]),
                            Convert.ToDouble(discountCheck.Set1[0]["PurchasePrice"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)),
                            discountCheck.Set1[0]["CompanyUnitPath"].ToString(),
                            Convert.ToInt32(discountCheck.Set1[0]["WithoutKgo"]),
                            Convert.ToInt32(discountCheck.Set1[0]["WarehouseId"]),
                            Convert.ToInt32(discountCheck.Set1[0]["ReverseCharge"]),
                            Convert.ToByte(discountCheck.Set1[0]["VatDirection"]),
                            Convert.ToInt32(discountCheck.Set1[0]["Precision"]),
                            Convert.ToInt32(discountCheck.Set1[0]["QuantityPriceValue"]),
                            Convert.ToInt32(discountCheck.Set1[0]["PriceCalculatedDiscount"]),
                            0,
                            0,
                            0);
                    }
                    else
                    {
                        // This overload is used whenever FromQuote is set, even if the discount
                        // flag is true. It passes the item id and leaves the discount-specific
                        // arguments as zeros and nulls.
                        response = await _repository.AddCartItems(Language.Current,
                            Convert.ToInt32(header.Set1[0]["HeaderId"]),
                            data[i].ItemId,
                            identity.CustomerId,
                            data[i].ArticleId,
                            data[i].Quantity,
                            Convert.ToInt16(discountCheck.Set1[0]["BasePriceNo"]),
                            null,
                            header.Set1[0]["VatDirection"].ToString(),
                            Convert.ToByte(header.Set1[0]["VatExport"]),
                            discountCheck.Set1[0]["Currency"].ToString(),
                            0,
                            0,
                            0,
                            0,
                            null,
                            Helper.CreateFeatureList(data[i].Features),
                            data[i].FromQuote,
                            data[i].UnitDefault,
                            string.Empty);
                    }

                    result.Add(new AddItemResult(response, true));
                }
                catch (Exception e)
                {
                    Logger.Log(e, true);
                    // A failed line is reported by its ArticleId rather than a repository
                    // response, so the caller can tell which article failed. The loop then
                    // continues with the next item.
                    result.Add(new AddItemResult(data[i].ArticleId, false));
                }
            }
            // The response is 200 even when some items failed. The result list holds one entry per
            // input item, in request order.
            return Ok(result);
        }
    }
}
