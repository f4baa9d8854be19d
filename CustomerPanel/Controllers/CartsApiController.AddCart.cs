/*
 * Copies the articles of an existing document, chosen by DocumentId, into the caller's cart over
 * the web API. It first asks the repository whether discounts must be recalculated, then creates
 * or reuses a cart header, reads the articles to copy and adds each one as a cart item, followed
 * by that article's attributes. Quote rows keep their stored prices and discounts, while other
 * rows are either priced again with the settings from the discount check or added with zero
 * discounts. A quote may finally have its state updated.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Models;

namespace CustomerPanel.Controllers
{
    public partial class CartsApiController : ApiController
    {
        [Route("AddCart")]
        public async Task<IHttpActionResult> AddCart(PageParameters data)
        {
            var identity = Data.Security.IdentityService.GetIdentity();

            // The check result is read only through its first row of Set1, so the header, the item
            // calls and the flag below all depend on it.
            var calculation = await _repository.CheckDiscount(identity.CustomerId, identity.ContactId, data.CartId);
            // This flag picks the overload of AddCartHeader and, for non-quote rows, of
            // AddCartItems: true passes the delivery, payment and VAT settings from this row,
            // false passes DocumentId instead.
            var calculateDiscount = Convert.ToBoolean(calculation.Set1[0]["CalculateDiscount"]);

            //wymaga przeliczenia
            dynamic header = calculateDiscount
                ? await _repository.AddCartHeader(identity.CustomerId, identity.ContactId, data.CartId, null,
                    Convert.ToInt32(calculation.Set1[0]["DeliveryMethodId"]),
                    Convert.ToInt16(calculation.Set1[0]["PaymentFormId"]),
                    Convert.ToInt32(calculation.Set1[0]["PaymentDate"]),
                    Convert.ToInt32(calculation.Set1[0]["VatExport"]),
                    calculation.Set1[0]["CompanyUnitPath"].ToString(),
                    Convert.ToByte(calculation.Set1[0]["VatDirection"]))
                : await _repository.AddCartHeader(identity.CustomerId, identity.ContactId, data.CartId, null, data.DocumentId);

            // An explicit DocumentTypeId wins; only when it is null is the type worked out from
            // PageId.
            var documentTypeId = data.DocumentTypeId ?? Data.Helpers.Document.GetDocumentTypeId(data.PageId);

            var results = await _repository.GetArticlesToCart(Infrastructure.Language.Current, identity.CustomerId, documentTypeId, data.DocumentId);
            // The header has already been added at this point, so a Forbidden reply can leave a
            // header with no items.
            if(NoElementsToCopy(results))
                return StatusCode(HttpStatusCode.Forbidden);

            foreach (var row in results.Set1)
            {
                // Set in both branches and used by the attribute loop below to link each attribute
                // to the item just added.
                int itemId;

                // Quote rows carry their own final price, discount parts, promotions and KgoValue,
                // which are passed through unchanged.
                if (data.PageId == (byte)Data.Helpers.Page.QuoteList)
                {
                    var id = (int)row["Id"];
                    var quantity = (decimal)row["Quantity"];
                    var priceNo = (short)row["BasePriceNo"];
                    var finalPrice = (decimal)row["FinalPrice"];
                    var currency = (string)row["Currency"];
                    var discount = (decimal)row["Discount"];
                    var discountPromotion = (decimal)row["DiscountPromotion"];
                    var discountCorrection = (decimal)row["DiscountCorrection"];
                    var promotions = (int)row["Promotions"];
                    var kgoValue = (decimal)row["KgoValue"];
                    var featuresList = Infrastructure.Helper.CreateFeatureList(row["FeatureClassId"], row["Feature"]);
                    var unitNo = (short)row["UnitNo"];
                    var description = (string)row["Description"];

                    // HeaderId, VatDirection and VatExport come from the header result, so every
                    // item shares the header's VAT settings.
                    itemId = await _repository.AddCartItems(Infrastructure.Language.Current,
                        Convert.ToInt32(header.Set1[0]["HeaderId"]), null, identity.CustomerId, id, quantity, priceNo,
                        finalPrice, header.Set1[0]["VatDirection"].ToString(), Convert.ToByte(header.Set1[0]["VatExport"]),
                        currency, discount, discountPromotion, discountCorrection, promotions, kgoValue, featuresList,
                        data.DocumentId, unitNo, description);
                }
                else
                {
                    var id = (int)row["Id"];
                    var quantity = (decimal)row["Quantity"];
                    var priceNo = (short)row["BasePriceNo"];
                    var reverseCharge = (int)row["ReverseCharge"];
                    // The dot is replaced with the current culture's decimal separator before
                    // parsing, so under a comma culture the text 12.5 becomes 12,5 and is read as
                    // 12.5.
                    var purchasePrice = Convert.ToDouble(row["PurchasePrice"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                    var currency = (string)row["Currency"];
                    var featuresList = Infrastructure.Helper.CreateFeatureList(row["FeatureClassId"], row["Feature"]);
                    var unitNo = (short)row["UnitNo"];

                    // With recalculation the repository receives the purchase price and the
                    // warehouse, precision and price settings from the discount check, with three
                    // trailing zeros. Without it, discounts and promotions are passed as 0, with
                    // null prices and an empty description.
                    itemId = calculateDiscount
                        ? await _repository.AddCartItems(Infrastructure.Language.Current,
                            Convert.ToInt32(header.Set1[0]["HeaderId"]), identity.CustomerId, id, quantity, priceNo,
                            header.Set1[0]["VatDirection"].ToString(), Convert.ToByte(header.Set1[0]["VatExport"]),
                            currency, featuresList, null, unitNo,
                            Convert.ToInt32(calculation.Set1[0]["DeliveryMethodId"]),
                            Convert.ToInt16(calculation.Set1[0]["PaymentFormId"]),
                            Convert.ToInt32(calculation.Set1[0]["PaymentDate"]),
                            purchasePrice,
                            calculation.Set1[0]["CompanyUnitPath"].ToString(),
                            Convert.ToInt32(calculation.Set1[0]["WithoutKgo"]),
                            Convert.ToInt32(calculation.Set1[0]["WarehouseId"]),
                            reverseCharge,
                            Convert.ToByte(calculation.Set1[0]["VatDirection"]),
                            Convert.ToInt32(calculation.Set1[0]["Precision"]),
                            Convert.ToInt32(calculation.Set1[0]["QuantityPriceValue"]),
                            Convert.ToInt32(calculation.Set1[0]["PriceCalculatedDiscount"]),
                            0, 0, 0)
                        : await _repository.AddCartItems(Infrastructure.Language.Current,
                            Convert.ToInt32(header.Set1[0]["HeaderId"]), null, identity.CustomerId, id, quantity, priceNo,
                            null, header.Set1[0]["VatDirection"].ToString(), Convert.ToByte(header.Set1[0]["VatExport"]),
                            currency, 0, 0, 0, 0, null, featuresList, null, unitNo, String.Empty);
                }

                // Set2 holds attribute rows for all articles; only those whose Id equals this
                // article's Id are written for this item.
                foreach (var attribute in results.Set2.Where(a => a["Id"] == row["Id"]))
                {
                    // The header id is passed as read from the dynamic header result, and the last
                    // argument is always 0 here.
                    await _repository.UpdateAttribute(header.Set1[0]["HeaderId"], itemId,
                        Convert.ToInt32(attribute["AttributeClassId"]), attribute["Value"], 0);
                }
            }

            // Once every article of a quote (page 5) is copied, its state changes when StateId is 2.
            if (data.PageId == (byte)Data.Helpers.Page.QuoteList && data.StateId == 2)
            {
                //wszystko się udało, więc zmieniam status ofercie
                await _repository.UpdateQuoteState(identity.CustomerId, data.DocumentId, data.SourceNumber,
                    data.StateId, data.ReasonForRejectionId);
            }

            // Ok is returned once every row and its attributes have been added, whether or not the
            // quote state was changed.
            return Ok();
        }
    }
}
