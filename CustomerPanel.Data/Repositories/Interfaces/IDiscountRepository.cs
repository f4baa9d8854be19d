/*
 * Calculates discounts synchronously: a header discount as a decimal array and an item discount as
 * a CDN.XLRabat object.
 */
namespace CustomerPanel.Data.Repositories.Interfaces
{
    using Insight.Database;

    public interface IDiscountRepository
    {
        /// <summary>
        /// Takes the same delivery, payment, VAT and company unit arguments as the second
        /// ICartRepository.AddCartHeader overload.
        /// </summary>
        decimal[] CalculateHeaderDiscount(int customerId, int deliveryMethodId, short paymentFormId,
            int paymentDate, int vatExport, string companyUnitPath, byte vatDirection);

        CDN.XLRabat CalculateItemDiscount(int customerId, int articleId, double quantity, string currency,
            short basePriceNo, int deliveryMethodId, short paymentFormId,
            int paymentDate, int vatExport, double purchasePrice,
            string companyUnitPath, int priceWithoutKgo, int warehouseId, int reverseCharge, byte vatDirection, int precision,
            int quantityPriceValue, int priceCalculatedDiscount, int calculateFromAccountantValues, int revenue, int discountRevenue);
    }
}
