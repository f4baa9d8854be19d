/*
 * Tracks one product through a cart import as a small state machine. It starts as found, then gets
 * its unit id from a lookup keyed by product id and unit name, then has its availability checked,
 * and finally is written to a cart. ProcessUnitInformation and ProcessProductAvailableInformation
 * each throw InvalidOperationException unless the state left by the earlier step matches, so they
 * must be called in that order before AddToCart. AddToCart reads pricing values from a
 * discount-check result and a cart header row, then records success or failure in the state
 * instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using CustomerPanel.Data.DatabaseAdditionalTypes;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Const;
using CustomerPanel.Data.Repositories.Interfaces;
using Insight.Database;

namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Concrete
{
    public class ProductToImport
    {
        /// <summary>
        /// Stays null until ProcessUnitInformation finds a unit, and remains null after
        /// UnableToFoundUnit.
        /// </summary>
        private int? _unitId;
        /// <summary>
        /// May be null; a null name is looked up as an empty string.
        /// </summary>
        private readonly string _unitName;

        public ProductToImport(int productId, string unitName)
        {
            ProductId = productId;
            ProductToImportState = ProductToImportState.ProductFound;
            _unitName = unitName;
        }

        public int ProductId { get; private set; }

        public int? UnitId
        {
            get
            {
                // Reading UnitId throws in the ProductFound and ProductUnableToImport states. In
                // every other state it returns _unitId, which is null after UnableToFoundUnit.
                if (ProductToImportState == ProductToImportState.ProductFound ||
                    ProductToImportState == ProductToImportState.ProductUnableToImport)
                {
                    throw new InvalidOperationException("Can not get Unit Id! It may be not set!");
                }
                return _unitId;
            }
        }

        public ProductToImportState ProductToImportState { get; private set; }

        public void ProcessProductAvailableInformation(IReadOnlyDictionary<int, bool> productAvailability)
        {
            if (ProductToImportState != ProductToImportState.ProductWithUnitFound)
            {
                throw new InvalidOperationException("Can not pasrse Available infomration while unit is not found!");
            }
            // The dictionary indexer throws KeyNotFoundException if ProductId is absent. A true
            // value gives ReadyToImport and a false value gives ProductUnableToImport.
            ProductToImportState = productAvailability[ProductId] ? ProductToImportState.ReadyToImport : ProductToImportState.ProductUnableToImport;
        }

        public void ProcessUnitInformation(IReadOnlyDictionary<ProductIdWithUnit, int?> unitInformation)
        {
            if (ProductToImportState != ProductToImportState.ProductFound)
            {
                throw new InvalidOperationException("Can not parse unitInformation while state is different than \"Product Found\"");
            }
            var productWithUnit = new ProductIdWithUnit(ProductId, _unitName ?? string.Empty);
            // The dictionary must hold an entry for this product and unit-name pair, or the
            // indexer throws. A null value moves the state to UnableToFoundUnit, and _unitId stays
            // unset.
            var unitIdToSet = unitInformation[productWithUnit];
            if (!unitIdToSet.HasValue)
            {
                ProductToImportState = ProductToImportState.UnableToFoundUnit;
                return;
            }
            _unitId = unitIdToSet.Value;
            ProductToImportState = ProductToImportState.ProductWithUnitFound;
        }

        public async Task AddToCart(ICartRepository cartRepository, Results<dynamic> headerResultSet, int cartId, int customerId, int contactId, double quantity, int languageId)
        {
            try
            {
                // UnitId.Value throws if no unit was resolved. That exception is caught below and
                // ends in ImportError.
                var calculationResults = await cartRepository.CheckDiscount(customerId, contactId, (byte)cartId, ProductId, null,
                    (short)UnitId.Value);
                var calculateDiscount = Convert.ToBoolean(calculationResults.Set1[0]["CalculateDiscount"]);

                // Multiplication happens first, so the division is done on doubles. For example,
                // quantity 3 with Numerator 10 and Denominator 4 gives 30.0 / 4 = 7.5.
                double convertedQuantity = quantity * Convert.ToInt32(calculationResults.Set1[0]["Numerator"]) / Convert.ToInt32(calculationResults.Set1[0]["Denominator"]);

                // The two branches call different AddCartItems overloads. This branch passes the
                // pricing fields from the discount-check row. The other branch passes cartId and
                // zeros instead.
                if (calculateDiscount)
                {
                    await cartRepository.AddCartItems(
                        (byte)languageId, Convert.ToInt32(headerResultSet.Set1[0]["HeaderId"]), customerId,
                        ProductId,
                        (decimal)convertedQuantity, Convert.ToInt16(calculationResults.Set1[0]["BasePriceNo"]),
                        headerResultSet.Set1[0]["VatDirection"].ToString(),
                        Convert.ToByte(headerResultSet.Set1[0]["VatExport"]), calculationResults.Set1[0]["Currency"].ToString(), new List<Model.Feature>(), null, (short)UnitId.Value, Convert.ToInt32(calculationResults.Set1[0]["DeliveryMethodId"]),
                        Convert.ToInt16(calculationResults.Set1[0]["PaymentFormId"]), Convert.ToInt32(calculationResults.Set1[0]["PaymentDate"]),
                        Convert.ToDouble(calculationResults.Set1[0]["PurchasePrice"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)), calculationResults.Set1[0]["CompanyUnitPath"].ToString(),
                        Convert.ToInt32(calculationResults.Set1[0]["WithoutKgo"]), Convert.ToInt32(calculationResults.Set1[0]["WarehouseId"]),
                        Convert.ToInt32(calculationResults.Set1[0]["ReverseCharge"]), Convert.ToByte(calculationResults.Set1[0]["VatDirection"]), Convert.ToInt32(calculationResults.Set1[0]["Precision"]),
                        Convert.ToInt32(calculationResults.Set1[0]["QuantityPriceValue"]), Convert.ToInt32(calculationResults.Set1[0]["PriceCalculatedDiscount"]),
                        0, 0, 0);
                }
                else
                {
                    await cartRepository.AddCartItems(
                        (byte)languageId, Convert.ToInt32(headerResultSet.Set1[0]["HeaderId"]), (byte)cartId, customerId,
                        ProductId,
                        (decimal)convertedQuantity, Convert.ToInt16(calculationResults.Set1[0]["BasePriceNo"]), null,
                        headerResultSet.Set1[0]["VatDirection"].ToString(),
                        Convert.ToByte(headerResultSet.Set1[0]["VatExport"]), calculationResults.Set1[0]["Currency"].ToString(),
                        0, 0, 0, 0, null, new List<Model.Feature>(), null, (short)UnitId.Value, string.Empty);
                }
                // This line is reached only when AddCartItems completes without an exception.
                ProductToImportState = ProductToImportState.ImportDone;
            }
            catch (Exception exception)
            {
                // Any failure here ends as ImportError instead of reaching the caller. This
                // includes a missing result row, a failed conversion or a null unit.
                Logger.Log(exception, true);
                ProductToImportState = ProductToImportState.ImportError;
            }

        }
    }
}
