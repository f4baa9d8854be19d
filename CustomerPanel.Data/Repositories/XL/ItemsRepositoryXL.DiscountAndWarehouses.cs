/*
 * Prices one article line for a customer and lists the warehouses a customer can use.
 * CalculateArticleDiscount is static and uses no repository state: it passes every argument to
 * DiscountRepositoryBase.CalculateItemDiscount, copies the result into a Discount with unit prices
 * and line totals, then releases the COM result. GetWarehouses loads the configuration first and
 * passes two optional settings from it to the connection's warehouse query.
 */
using System;
using System.Collections.Generic;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Model;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure;
using CDN;
using CustomerPanel.Data.Infrastructure.DiscountPermission.Abstract;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class ItemsRepositoryXL : ItemsRepositoryBase
    {
        public static Discount CalculateArticleDiscount(int customerId,
            int articleId,
            double quantity,
            string currency,
            short basePriceNo,
            int deliveryMethodId,
            short paymentFormId,
            int paymentDate,
            int vatExport,
            double purchasePrice,
            string companyUnitPath,
            int priceWithoutKgo,
            int warehouseId,
            int reverseCharge, byte vatDirection, int precision, int quantityPriceValue, int priceCalculatedDiscount, int calculateFromAccountantValues, int revenue, int discountRevenue, IDiscountPermission discountPermission = null)
        {
            Discount discount = new Discount();

            var itemDiscount = new DiscountRepositoryBase().CalculateItemDiscount(customerId, articleId, quantity, currency, basePriceNo, deliveryMethodId, paymentFormId, paymentDate,
                vatExport, purchasePrice, companyUnitPath, priceWithoutKgo, warehouseId, reverseCharge, vatDirection, precision, quantityPriceValue, priceCalculatedDiscount, calculateFromAccountantValues, revenue, discountRevenue);

            // With no permission object, or when its Value is true, the line totals use the
            // discounted price; otherwise they use the base price. BasePrice and DiscountPrice are
            // set from both prices either way.
            var priceUsed = discountPermission == null || discountPermission.Value ? itemDiscount.CenaPoRabacie : itemDiscount.CenaTowaru;

            discount.BasePrice = Convert.ToDecimal(itemDiscount.CenaTowaru);
            discount.DiscountPrice = Convert.ToDecimal(itemDiscount.CenaPoRabacie);

            // When vatDirection is 0 the price is treated as net and VAT is added. For example,
            // with Ilosc 2, price 10 and StawkaVAT 23, net is 20 and gross is 2 * (10 + 2.3) =
            // 24.6.
            if (vatDirection == 0)
            {
                // Totals multiply by the Ilosc returned by the calculation, not by the quantity
                // argument.
                discount.NetPrice = itemDiscount.Ilosc * priceUsed;
                discount.GrossPrice = itemDiscount.Ilosc * (priceUsed + priceUsed * itemDiscount.StawkaVAT / 100.0);
                discount.BaseNetPrice = itemDiscount.Ilosc * itemDiscount.CenaTowaru;
                discount.BaseGrossPrice = itemDiscount.Ilosc * (itemDiscount.CenaTowaru + itemDiscount.CenaTowaru * itemDiscount.StawkaVAT / 100.0);
            }
            else
            {
                // Otherwise the price is treated as gross and VAT is taken out. For example, with
                // Ilosc 2, price 12.3 and StawkaVAT 23, net is 2 * (12.3 * 100 / 123) = 20.
                discount.GrossPrice = itemDiscount.Ilosc * priceUsed;
                discount.NetPrice = itemDiscount.Ilosc * (priceUsed * 100.0 / (100.0 + itemDiscount.StawkaVAT));
                discount.BaseGrossPrice = itemDiscount.Ilosc * itemDiscount.CenaTowaru;
                discount.BaseNetPrice = itemDiscount.Ilosc * (itemDiscount.CenaTowaru * 100.0 / (100.0 + itemDiscount.StawkaVAT));
            }

            discount.DiscountEffective = Convert.ToDecimal(itemDiscount.RabatEfektywny);
            discount.DiscountPromotion = Convert.ToDecimal(itemDiscount.RabatPromocji);
            discount.DiscountCorrection = Convert.ToDecimal(itemDiscount.RabatKorekcyjny);

            discount.Currency = itemDiscount.WalutaTowaru;
            discount.Promotions = Convert.ToInt32(itemDiscount.PromocjeInfo);
            discount.KgoValue = Convert.ToDecimal(itemDiscount.WartoscKGO);
            discount.Precision = itemDiscount.DokladnoscDwaMiejsca;

            // The result is a COM object from the ERP API; every value needed is copied into the
            // Discount above before it is released, so nothing may read itemDiscount after this line.
            Marshal.ReleaseComObject(itemDiscount);

            return discount;
        }

        public override async Task<IEnumerable<object>> GetWarehouses(int customerId, int contactId)
        {
            var conf = await GetConfiguration();

            // Convert.ToInt32 and Convert.ToBoolean turn null into 0 and false. The explicit null
            // checks keep a missing setting as null so it is not confused with a configured 0 or
            // false.
            var companyUnitId = conf["CompanyUnitId"] == null ? (int?)null : Convert.ToInt32(conf["CompanyUnitId"]);
            var stockFromWarehouse = conf["StockFromWarehouse"] == null ? (bool?)null : Convert.ToBoolean(conf["StockFromWarehouse"]);

            var warehouses = await Manager.Connection.GetWarehouses(customerId, null, null, companyUnitId, stockFromWarehouse, 600);

            return warehouses;
        }
    }
}
