// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the procedures of the carts. Each contact
// keeps up to CartCount carts (appSetting) in the table "carts" (one header row per cart, with its HeaderId) and their
// lines in "cartItems": the quantity in the line's unit (UnitNo), the net price per that unit from the article's
// Prices, features as "classId:value;..."; totals are computed from the lines and the articles' VAT rates. Attribute
// values of carts and lines are kept in "cartAttributes". Callers hold ErpData.SyncRoot.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;

namespace ErpDatabase
{
    public partial class ErpProcedures
    {
        #region Carts: view

        /// <summary>Without a header: count and values of each cart of the contact; with one: the totals of that cart.
        /// Second set the customer's limit (none kept here), third the weight and volume of the goods.</summary>
        public ErpResult GetCartSummary(int? headerId, int customerId, int contactId, bool getCustomerLimite, bool getDeliveryCost, int? customerGroupId, string sysCurrency)
        {
            var carts = ContactCarts(customerId, contactId).Where(c => !headerId.HasValue || Int(c["HeaderId"]) == headerId.Value).ToList();
            var rows = carts.Select(c => CartTotals(c)).ToList();
            return ErpResult.Sets(rows, new Dictionary<string, object>[0], new[] { Row("WeightGross", 0m, "Volume", 0m) });
        }

        /// <summary>A page of a cart's lines (take + 1 rows, so that the caller sees whether more follow), limited to the
        /// articles found by the search when ids are given; then the header, prices, values, totals and units.</summary>
        public ErpResult GetCartDetails(IEnumerable ids, byte languageId, int customerId, int contactId, int documentTypeId, byte cartId, bool onlyItems, int skip, int take, int? customerGroupId)
        {
            return CartPage(FindCart(customerId, contactId, cartId), ids, skip, take);
        }

        public ErpResult GetCartItemDetails(int customerId, int contactId, byte cartId, int itemId)
        {
            var item = CartItemsOf(FindCart(customerId, contactId, cartId)).FirstOrDefault(i => Int(i["ItemId"]) == itemId);
            if (item == null)
                return ErpResult.Sets(new Dictionary<string, object>[0], new Dictionary<string, object>[0], new Dictionary<string, object>[0]);
            var line = CartLine(item);
            var features = ((string)item["Features"] ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(f => Row("Feature", f));
            return ErpResult.Sets(new[] { Row("Description", item["Description"]) }, new[] { line }, features);
        }

        /// <summary>The lines whose quantity is more than the stock of the cart's warehouse.</summary>
        public ErpResult GetCartItemsWithExceededStates(byte languageId, int customerId, int contactId, byte cartId, int? customerGroupId, string sysCurrency)
        {
            var cart = FindCart(customerId, contactId, cartId);
            return ErpResult.Sets(CartItemsOf(cart).Where(i => CartItemExceedsStock(cart, i)).Select(CartLine).ToList());
        }

        /// <summary>The names of the articles whose line unit the article does not have (cannot be put on the document).</summary>
        public ErpResult CheckUnits(int customerId, int contactId, byte cartId, int documentTypeId, int? customerGroupId)
        {
            return ErpResult.Sets(CartItemsOf(FindCart(customerId, contactId, cartId))
                .Where(i => CartUnit(FindArticle(i["ArticleId"]), i["UnitNo"]) == null)
                .Select(i => Row("Name", FindArticle(i["ArticleId"])["Name"])).ToList());
        }

        /// <summary>The cart's header (first set) and its lines (second set), as a document is made from them.</summary>
        public ErpResult GetCartElements(int customerId, int contactId, byte cartId, int? customerGroupId)
        {
            var cart = FindCart(customerId, contactId, cartId);
            var header = cart == null ? new Dictionary<string, object>[0] : new[] { CartHeader(cart) };
            return ErpResult.Sets(header, CartItemsOf(cart).Select(CartLine).ToList());
        }

        #endregion

        #region Carts: add

        /// <summary>The articles that may not be put in the cart: unknown ones and those hidden from the customer.</summary>
        public ErpResult CheckPermissionToAddArticlesToCart(IEnumerable articlesIds, int customerId, int? customerGroupId)
        {
            return ErpResult.Sets(CartForbiddenArticles(articlesIds, customerId));
        }

        /// <summary>Whether discounts are calculated (asked and set for the customer), the header's delivery, payment
        /// and VAT settings, and for an article the unit's conversion, its price number and currency.</summary>
        public ErpResult CheckDiscount(int customerId, int contactId, byte cartId, int? articleId, bool? calculateDiscount, short? unitNo, bool? defaultCalculateDiscount, string companyUnitPath, int? defaultWarehouseId, int? precision)
        {
            var configuration = _data.Table("customerConfigurations").FirstOrDefault(c => Int(c["CustomerId"]) == customerId);
            var calculate = (calculateDiscount ?? true) && (defaultCalculateDiscount ?? (configuration != null && Bool(configuration["CalculateDiscount"])));
            var cart = FindCart(customerId, contactId, cartId);
            var article = articleId.HasValue ? FindArticle(articleId.Value) : null;
            var unit = article == null ? null : CartUnit(article, unitNo ?? 0);
            var price = article == null ? null : CartPrices(article).FirstOrDefault();
            return ErpResult.Sets(new[] { Row(
                "CalculateDiscount", calculate,
                "DeliveryMethodId", cart == null ? 0 : Int(cart["DeliveryMethodId"]),
                "PaymentFormId", cart == null ? 0 : Int(cart["PaymentFormId"]),
                "PaymentDate", 0,
                "VatExport", 0,
                "VatDirection", 0,
                "CompanyUnitPath", companyUnitPath ?? (configuration == null ? string.Empty : configuration["CompanyUnitPath"]),
                "Numerator", unit == null ? 1 : Int(unit["Numerator"]),
                "Denominator", unit == null ? 1 : Int(unit["Denominator"]),
                "BasePriceNo", 0,
                "Currency", price == null ? CartCurrency : price["Currency"],
                "PurchasePrice", "0",
                "WithoutKgo", 0,
                "WarehouseId", cart != null ? Int(cart["WarehouseId"]) : defaultWarehouseId ?? (configuration == null ? 0 : Int(configuration["WarehouseId"])),
                "ReverseCharge", 0,
                "Precision", precision ?? 2,
                "QuantityPriceValue", 0,
                "PriceCalculatedDiscount", 0) });
        }

        /// <summary>The cart's header, created when the cart does not exist yet (at most CartCount carts, numbered from
        /// 1); answers its HeaderId and VAT direction and export.</summary>
        public ErpResult AddCartHeader(int customerId, int contactId, byte cartId, int? warehouseId, decimal discountGlobal, decimal discountPaymentForm, int? fromQuote, int? customerGroupId, int? defaultWarehouseId)
        {
            var limit = ConfigurationManager.AppSettings["CartCount"];
            if (cartId < 1 || (limit != null && cartId > int.Parse(limit, CultureInfo.InvariantCulture)))
                throw new InvalidOperationException("There is no cart " + cartId + ".");
            var cart = FindCart(customerId, contactId, cartId);
            if (cart == null)
            {
                var configuration = _data.Table("customerConfigurations").FirstOrDefault(c => Int(c["CustomerId"]) == customerId);
                cart = Row("HeaderId", _data.NextId("carts", "HeaderId"), "CustomerId", customerId, "ContactId", contactId, "CustomerGroupId", customerGroupId, "CartId", (int)cartId,
                    "WarehouseId", warehouseId ?? defaultWarehouseId ?? (configuration == null ? 1 : Int(configuration["WarehouseId"])),
                    "PaymentFormId", _data.Table("paymentForms").Select(p => p["Id"]).FirstOrDefault(), "PaymentDate", null,
                    "DeliveryMethodId", _data.Table("deliveryMethods").Select(p => p["Id"]).FirstOrDefault(),
                    "AddressId", CustomerAddresses(customerId).OrderByDescending(a => Bool(a["IsDefault"])).Select(a => a["Id"]).FirstOrDefault(),
                    "Description", null, "SourceNumber", null, "ReceiptDate", null, "CompletionEntirely", 0, "FromQuote", fromQuote);
                _data.Table("carts").Add(cart);
            }
            return ErpResult.Sets(new[] { Row("HeaderId", cart["HeaderId"], "VatDirection", "N", "VatExport", (byte)0) });
        }

        /// <summary>Adds a line (the quantity comes in base units, the price, when given, per unit of the line) or,
        /// for an itemId of the cart, adds the quantity to it; answers the line's ItemId.</summary>
        public int AddCartItems(byte languageId, int headerId, int? itemId, int customerId, int articleId, decimal quantity, short basePriceNo, decimal? finalPrice, string currency, IEnumerable features, int? fromQuote, short unitDefault, string description, int? customerGroupId)
        {
            var cart = _data.Table("carts").FirstOrDefault(c => Int(c["HeaderId"]) == headerId && Int(c["CustomerId"]) == customerId);
            if (cart == null)
                throw new InvalidOperationException("There is no cart header " + headerId + ".");
            if (!CartArticleAllowed(articleId, customerId))
                throw new InvalidOperationException("The customer may not buy the article " + articleId + ".");
            var article = FindArticle(articleId);
            var unit = CartUnit(article, unitDefault);
            if (unit == null || quantity <= 0)
                throw new InvalidOperationException("Wrong unit or quantity of the article " + articleId + ".");
            var inUnit = quantity * Int(unit["Denominator"]) / Int(unit["Numerator"]);
            var item = CartItemsOf(cart).FirstOrDefault(i => itemId.HasValue && Int(i["ItemId"]) == itemId.Value);
            if (item != null)
            {
                item["Quantity"] = Convert.ToDecimal(item["Quantity"]) + inUnit;
                return Int(item["ItemId"]);
            }
            item = Row("ItemId", _data.NextId("cartItems", "ItemId"), "CustomerId", customerId, "ContactId", cart["ContactId"], "CustomerGroupId", cart["CustomerGroupId"],
                "CartId", cart["CartId"], "ArticleId", articleId, "UnitNo", (int)unitDefault, "Quantity", inUnit,
                "Price", finalPrice ?? CartBasePrice(article) * Int(unit["Numerator"]) / Int(unit["Denominator"]),
                "WarehouseId", cart["WarehouseId"], "Features", CartFeatures(features), "Description", description, "FromQuote", fromQuote);
            _data.Table("cartItems").Add(item);
            return Int(item["ItemId"]);
        }

        /// <summary>The lines of a document of the customer (order, quote or inquiry), quantities in base units, with
        /// their prices; articles the customer may not buy are left out. Second set: the lines' attributes.</summary>
        public ErpResult GetArticlesToCart(int customerId, int documentTypeId, int documentId)
        {
            var kind = CartDocumentKind(documentTypeId);
            var document = _data.Table("documents").FirstOrDefault(d => Int(d["Id"]) == documentId && Int(d["CustomerId"]) == customerId && Same(d["Kind"], kind));
            var lines = document == null ? new List<Dictionary<string, object>>() : ((IEnumerable)document["Lines"]).Cast<Dictionary<string, object>>()
                .Where(l => CartArticleAllowed(Int(l["ArticleId"]), customerId)).ToList();
            var rows = lines.Select(l =>
            {
                var unit = CartUnit(FindArticle(l["ArticleId"]), l["UnitNo"]);
                return Row("Id", Int(l["ArticleId"]), "Quantity", Convert.ToDecimal(l["Quantity"]) * Int(unit["Numerator"]) / Int(unit["Denominator"]),
                    "BasePriceNo", (short)0, "FinalPrice", Convert.ToDecimal(l["Price"]), "Currency", CartCurrency, "Discount", 0m, "DiscountPromotion", 0m,
                    "DiscountCorrection", 0m, "Promotions", 0, "KgoValue", 0m, "FeatureClassId", 0, "Feature", null, "UnitNo", (short)Int(l["UnitNo"]),
                    "Description", string.Empty, "ReverseCharge", 0, "PurchasePrice", "0");
            }).ToList();
            var attributes = lines.SelectMany(l => ((l.ContainsKey("Attributes") ? l["Attributes"] as IEnumerable : null) ?? new object[0]).Cast<Dictionary<string, object>>()
                .Select(a => Row("Id", Int(l["ArticleId"]), "AttributeClassId", a["AttributeClassId"], "Value", a["Value"]))).ToList();
            return ErpResult.Sets(rows, attributes);
        }

        #endregion

        #region Carts: import

        public bool CheckCartImportPermission(int customerId, int contactId, int? customerGroupId)
        {
            return ContactById(customerId, contactId) != null;
        }

        /// <summary>First set: the unit number of each article and unit name (null when the article has no such unit; an
        /// empty name is the base unit). Second set: whether each article exists and may be bought by the customer.</summary>
        public ErpResult ImportFromCsvCheckUnitsAndProductsAvailability(int languageId, IEnumerable articleIdsWithUnitName, IEnumerable aticleIds, int customerId, int contactId)
        {
            var units = (articleIdsWithUnitName ?? new object[0]).Cast<object>().Select(p =>
            {
                var productId = Int(CartProperty(p, "ProductId"));
                var unitName = (string)CartProperty(p, "UnitName");
                var unit = FindArticle(productId) == null ? null : CartUnitByName(FindArticle(productId), unitName);
                return Row("ProductId", productId, "UnitName", unitName, "No", unit == null ? (object)null : Int(unit["No"]));
            }).ToList();
            var availability = (aticleIds ?? new object[0]).Cast<object>().Select(i => Int(CartProperty(i, "Value")))
                .Select(id => Row("Value", id, "Result", CartArticleAllowed(id, customerId))).ToList();
            return ErpResult.Sets(units, availability);
        }

        public ErpResult GetUnitsIdForUnitsName(IEnumerable articleIdsWithUnitName, int languageId)
        {
            return ErpResult.Sets((articleIdsWithUnitName ?? new object[0]).Cast<object>().Select(p =>
            {
                var productId = Int(CartProperty(p, "ProductId"));
                var unit = FindArticle(productId) == null ? null : CartUnitByName(FindArticle(productId), (string)CartProperty(p, "UnitName"));
                return Row("ProductId", productId, "UnitName", CartProperty(p, "UnitName"), "UnitNo", unit == null ? (object)null : Int(unit["No"]), "Warning", unit == null);
            }).ToList());
        }

        #endregion

        #region Carts: edit and remove

        /// <summary>The line as it is priced for the quantity asked (its own when none), the cart's
        /// totals and warehouse, and the weight and volume of the goods.</summary>
        public ErpResult GetCartItemParameters(int customerId, int contactId, byte cartId, int itemId, decimal? quantity, byte? paymentFormId, int? customerGroupId)
        {
            var cart = FindCart(customerId, contactId, cartId);
            var item = CartItemsOf(cart).FirstOrDefault(i => Int(i["ItemId"]) == itemId);
            if (item == null)
                return ErpResult.Sets(new Dictionary<string, object>[0], new Dictionary<string, object>[0], new Dictionary<string, object>[0], new Dictionary<string, object>[0]);
            var priced = new Dictionary<string, object>(item, StringComparer.OrdinalIgnoreCase);
            var unit = CartUnit(FindArticle(item["ArticleId"]), item["UnitNo"]);
            if (quantity.HasValue)
                priced["Quantity"] = CartQuantityInUnit(quantity.Value, unit);
            var line = CartLine(priced);
            line["HeaderId"] = cart["HeaderId"];
            line["Id"] = item["ArticleId"];
            line["BulkQuantity"] = 0m;
            line["FromQuote"] = Int(item["FromQuote"]);
            line["BasePriceNo"] = (short)0;
            line["PurchasePrice"] = "0";
            line["ReverseCharge"] = 0;
            line["GetDeliveryCost"] = false;
            var totals = CartTotals(cart);
            totals["WarehouseId"] = cart["WarehouseId"];
            return ErpResult.Sets(new[] { line }, new[] { totals }, new Dictionary<string, object>[0], new[] { Row("WeightGross", 0m, "Volume", 0m) });
        }

        /// <summary>Sets a line's quantity and, when given, its unit price; answers the line and
        /// whether its quantity now exceeds the stock.</summary>
        public ErpResult UpdateOrder(int? headerId, int itemId, int customerId, decimal quantity, decimal? finalPrice)
        {
            var item = _data.Table("cartItems").FirstOrDefault(i => Int(i["ItemId"]) == itemId && Int(i["CustomerId"]) == customerId);
            var cart = item == null ? null : ContactCarts(customerId, Int(item["ContactId"])).FirstOrDefault(c => Int(c["CartId"]) == Int(item["CartId"]));
            if (cart == null || quantity <= 0)
                return ErpResult.Sets(new Dictionary<string, object>[0], new[] { Row("Exceeded", false) });
            var unit = CartUnit(FindArticle(item["ArticleId"]), item["UnitNo"]);
            item["Quantity"] = CartQuantityInUnit(quantity, unit);
            if (finalPrice.HasValue)
                item["Price"] = finalPrice.Value;
            return ErpResult.Sets(new[] { CartLine(item) }, new[] { Row("Exceeded", CartItemExceedsStock(cart, item)) });
        }

        public void UpdateCartItem(int itemId, string feature, string description)
        {
            var item = _data.Table("cartItems").FirstOrDefault(i => Int(i["ItemId"]) == itemId);
            if (item == null)
                return;
            item["Features"] = feature;
            item["Description"] = description;
        }

        /// <summary>Changes the header's fields that are given (the payment date comes as days from today); answers
        /// the state, a page of lines, the header and the totals.</summary>
        public ErpResult UpdateCartHeader(int customerId, int contactId, byte cartId, int skip, int take, byte changedField, int addressId, byte? completionEntirely, DateTime? receiptDate, string description, string descriptionSI, string deliveryMethod, string sourceNumber, string sourceNumberSI, byte? paymentFormId, int? paymentDate, int? warehouseId)
        {
            var cart = FindCart(customerId, contactId, cartId);
            if (cart == null)
                return ErpResult.Sets(new[] { Row("Changed", false) });
            if (addressId > 0 && CustomerAddresses(customerId).Any(a => Int(a["Id"]) == addressId))
                cart["AddressId"] = addressId;
            if (completionEntirely.HasValue)
                cart["CompletionEntirely"] = (int)completionEntirely.Value;
            if (receiptDate.HasValue)
                cart["ReceiptDate"] = receiptDate.Value;
            if (description != null)
                cart["Description"] = description;
            int deliveryMethodId;
            if (int.TryParse(deliveryMethod, out deliveryMethodId) && _data.Table("deliveryMethods").Any(d => Int(d["Id"]) == deliveryMethodId))
                cart["DeliveryMethodId"] = deliveryMethodId;
            if (sourceNumber != null)
                cart["SourceNumber"] = sourceNumber;
            if (paymentFormId.HasValue && _data.Table("paymentForms").Any(p => Int(p["Id"]) == paymentFormId.Value))
                cart["PaymentFormId"] = (int)paymentFormId.Value;
            if (paymentDate.HasValue)
                cart["PaymentDate"] = DateTime.Today.AddDays(paymentDate.Value);
            if (warehouseId.HasValue && _data.Table("warehouses").Any(w => Int(w["Id"]) == warehouseId.Value))
                cart["WarehouseId"] = warehouseId.Value;
            var lines = CartItemsOf(cart).Skip(skip).Take(take > 0 ? take : int.MaxValue).Select(CartLine).ToList();
            return ErpResult.Sets(new[] { Row("HeaderId", cart["HeaderId"], "ChangedField", (int)changedField, "Changed", true) }, lines, new[] { CartHeader(cart) }, new[] { CartTotals(cart) });
        }

        public ErpResult GetPaymentForms(byte languageId, int customerId, int contactId, byte cartId)
        {
            var cart = FindCart(customerId, contactId, cartId);
            return ErpResult.Sets(_data.Table("paymentForms").Select(p => Row("Id", p["Id"], "Name", p["Name"], "Days", p["Days"],
                "Selected", cart != null && Int(cart["PaymentFormId"]) == Int(p["Id"]))).ToList());
        }

        public ErpResult GetShippingAddresses(int customerId, int contactId, byte cartId)
        {
            var cart = FindCart(customerId, contactId, cartId);
            return ErpResult.Sets(CustomerAddresses(customerId).Select(a =>
            {
                var row = new Dictionary<string, object>(a, StringComparer.OrdinalIgnoreCase);
                row["Selected"] = cart != null && Int(cart["AddressId"]) == Int(a["Id"]);
                return row;
            }).ToList());
        }

        public ErpResult GetDeliveryMethods(byte languageId, int customerId, int contactId, byte cartId)
        {
            var cart = FindCart(customerId, contactId, cartId);
            return ErpResult.Sets(_data.Table("deliveryMethods").Select(d => Row("Id", d["Id"], "Name", d["Name"],
                "Selected", cart != null && Int(cart["DeliveryMethodId"]) == Int(d["Id"]))).ToList());
        }

        /// <summary>The attributes of the document type with the values set on the cart header (itemId 0) or line.</summary>
        public ErpResult GetDocumentAttributes(int headerId, byte languageId, int customerId, int contactId, byte cartId, int documentTypeId, int itemId)
        {
            var cart = FindCart(customerId, contactId, cartId);
            var header = cart == null ? headerId : Int(cart["HeaderId"]);
            return ErpResult.Sets(_data.Table("attributeClasses")
                .Where(a => ((IEnumerable)a["DocumentTypes"]).Cast<object>().Any(t => Int(t) == documentTypeId))
                .Select(a => Row("AttributeClassId", a["Id"], "Name", a["Name"], "Type", a["Type"], "HeaderId", header, "ItemId", itemId,
                    "Value", CartAttribute(header, documentTypeId, itemId, Int(a["Id"])) ?["Value"])).ToList());
        }

        public void UpdateAttribute(int headerId, int documentTypeId, int itemId, int attributeClassId, string value)
        {
            var attribute = CartAttribute(headerId, documentTypeId, itemId, attributeClassId);
            if (attribute == null)
                _data.Table("cartAttributes").Add(attribute = Row("HeaderId", headerId, "DocumentTypeId", documentTypeId, "ItemId", itemId, "AttributeClassId", attributeClassId));
            attribute["Value"] = value;
        }

        /// <summary>Removes a line of the cart, then answers the page of the remaining lines as GetCartDetails.</summary>
        public ErpResult RemoveCartItem(IEnumerable ids, byte languageId, int customerId, int contactId, byte cartId, int itemId, int skip, int take)
        {
            var cart = FindCart(customerId, contactId, cartId);
            if (cart != null)
                _data.Table("cartItems").RemoveAll(i => Int(i["ItemId"]) == itemId && CartItemsOf(cart).Contains(i));
            return CartPage(cart, ids, skip, take);
        }

        /// <summary>Removes the cart with its lines and attributes; false when there was no such cart.</summary>
        public bool RemoveCart(int customerId, int contactId, byte cartId, int? customerGroupId)
        {
            var cart = FindCart(customerId, contactId, cartId);
            if (cart == null)
                return false;
            var items = CartItemsOf(cart);
            _data.Table("cartItems").RemoveAll(items.Contains);
            _data.Table("cartAttributes").RemoveAll(a => Int(a["HeaderId"]) == Int(cart["HeaderId"]));
            _data.Table("carts").Remove(cart);
            return true;
        }

        #endregion

        #region Carts: helpers

        private const string CartCurrency = "PLN";

        private IEnumerable<Dictionary<string, object>> ContactCarts(int customerId, int contactId)
        {
            return _data.Table("carts").Where(c => Int(c["CustomerId"]) == customerId && Int(c["ContactId"]) == contactId);
        }

        private Dictionary<string, object> FindCart(int customerId, int contactId, int cartId)
        {
            return ContactCarts(customerId, contactId).FirstOrDefault(c => Int(c["CartId"]) == cartId);
        }

        private List<Dictionary<string, object>> CartItemsOf(Dictionary<string, object> cart)
        {
            if (cart == null)
                return new List<Dictionary<string, object>>();
            return _data.Table("cartItems").Where(i => Int(i["CustomerId"]) == Int(cart["CustomerId"]) && Int(i["ContactId"]) == Int(cart["ContactId"]) && Int(i["CartId"]) == Int(cart["CartId"])).ToList();
        }

        /// <summary>The customer's shipping addresses.</summary>
        private IEnumerable<Dictionary<string, object>> CustomerAddresses(int customerId)
        {
            return _data.Table("customerAddresses").Where(a => Int(a["CustomerId"]) == customerId && Same(a["Kind"], "shipping"));
        }

        private Dictionary<string, object> FindArticle(object articleId)
        {
            return _data.Table("articles").FirstOrDefault(a => Int(a["Id"]) == Int(articleId));
        }

        private bool CartArticleAllowed(int articleId, int customerId)
        {
            var article = FindArticle(articleId);
            return article != null && !((IEnumerable)article["HiddenFromCustomers"] ?? new object[0]).Cast<object>().Any(c => Int(c) == customerId);
        }

        private static Dictionary<string, object> CartUnit(Dictionary<string, object> article, object unitNo)
        {
            return article == null ? null : ((IEnumerable)article["Units"]).Cast<Dictionary<string, object>>().FirstOrDefault(u => Int(u["No"]) == Int(unitNo));
        }

        private static Dictionary<string, object> CartUnitByName(Dictionary<string, object> article, string name)
        {
            return string.IsNullOrWhiteSpace(name) ? CartUnit(article, 0) : ((IEnumerable)article["Units"]).Cast<Dictionary<string, object>>().FirstOrDefault(u => Same(u["Name"], name));
        }

        private static IEnumerable<Dictionary<string, object>> CartPrices(Dictionary<string, object> article)
        {
            return ((IEnumerable)article["Prices"]).Cast<Dictionary<string, object>>();
        }

        /// <summary>The net price of the base unit.</summary>
        private static decimal CartBasePrice(Dictionary<string, object> article)
        {
            return CartPrices(article).Where(p => Int(p["UnitNo"]) == 0).Select(p => Convert.ToDecimal(p["Net"])).FirstOrDefault();
        }

        private static decimal CartStock(Dictionary<string, object> article, object warehouseId)
        {
            return ((IEnumerable)article["Stock"]).Cast<Dictionary<string, object>>().Where(s => Int(s["WarehouseId"]) == Int(warehouseId)).Select(s => Convert.ToDecimal(s["Quantity"])).FirstOrDefault();
        }

        private bool CartItemExceedsStock(Dictionary<string, object> cart, Dictionary<string, object> item)
        {
            var article = FindArticle(item["ArticleId"]);
            var unit = CartUnit(article, item["UnitNo"]);
            return Convert.ToDecimal(item["Quantity"]) * Int(unit["Numerator"]) / Int(unit["Denominator"]) > CartStock(article, cart["WarehouseId"]);
        }

        /// <summary>A changed quantity in the line's unit: XL sends it in base units, Altum in the line's unit.</summary>
        private static decimal CartQuantityInUnit(decimal quantity, Dictionary<string, object> unit)
        {
            return IsAltum ? quantity : quantity * Int(unit["Denominator"]) / Int(unit["Numerator"]);
        }

        /// <summary>A line as the panel shows it: article, units, prices and values (net and gross), stock in base units.</summary>
        private Dictionary<string, object> CartLine(Dictionary<string, object> item)
        {
            var article = FindArticle(item["ArticleId"]);
            var unit = CartUnit(article, item["UnitNo"]);
            var quantity = Convert.ToDecimal(item["Quantity"]);
            var price = Convert.ToDecimal(item["Price"]);
            var vat = Convert.ToDecimal(article["Vat"]);
            var net = Math.Round(price * quantity, 2);
            var gross = Math.Round(net * (100 + vat) / 100, 2);
            return Row("ItemId", item["ItemId"], "ArticleId", article["Id"], "Id", article["Id"], "Code", article["Code"], "Name", article["Name"], "ImageId", article["BinaryDataId"],
                "Quantity", quantity, "BasicUnit", article["Unit"], "AuxiliaryUnit", unit["Name"], "Numerator", Int(unit["Numerator"]), "Denominator", Int(unit["Denominator"]),
                "DefaultUnitNo", Int(item["UnitNo"]), "IsUnitTotal", 1, "SubtotalPrice", price, "TotalPrice", Math.Round(price * (100 + vat) / 100, 2),
                "SubtotalValue", net, "TotalValue", gross, "VatValue", gross - net, "Vat", vat, "Discount", 0m, "DiscountAllowed", false, "Currency", CartCurrency,
                "StockLevel", CartStock(article, item["WarehouseId"]), "Type", 1, "Features", item["Features"], "Description", item["Description"], "BundleId", null);
        }

        private Dictionary<string, object> CartTotals(Dictionary<string, object> cart)
        {
            var lines = CartItemsOf(cart).Select(CartLine).ToList();
            var net = lines.Sum(l => (decimal)l["SubtotalValue"]);
            var gross = lines.Sum(l => (decimal)l["TotalValue"]);
            return Row("CartId", cart["CartId"], "HeaderId", cart["HeaderId"], "Count", lines.Count, "NetAmount", net, "GrossAmount", gross, "VatValue", gross - net, "Currency", CartCurrency);
        }

        private Dictionary<string, object> CartHeader(Dictionary<string, object> cart)
        {
            var header = new Dictionary<string, object>(cart, StringComparer.OrdinalIgnoreCase);
            header["Description"] = cart["Description"] ?? string.Empty;
            header["SourceNumber"] = cart["SourceNumber"] ?? string.Empty;
            return header;
        }

        private ErpResult CartPage(Dictionary<string, object> cart, IEnumerable ids, int skip, int take)
        {
            var found = (ids ?? new object[0]).Cast<object>().Select(i => Int(CartProperty(i, "ResultId"))).ToList();
            var items = CartItemsOf(cart).Where(i => found.Count == 0 || found.Contains(Int(i["ArticleId"]))).ToList();
            var lines = Page(items, skip, take).Select((item, n) =>
            {
                var line = CartLine(item);
                line["No"] = skip + n + 1;
                return line;
            }).ToList();
            var header = cart == null ? new Dictionary<string, object>[0] : new[] { CartHeader(cart) };
            var totals = cart == null ? new Dictionary<string, object>[0] : new[] { CartTotals(cart) };
            var units = items.Select(i => FindArticle(i["ArticleId"])).Distinct()
                .SelectMany(a => ((IEnumerable)a["Units"]).Cast<Dictionary<string, object>>().Select(u => Row("ArticleId", a["Id"], "No", u["No"], "Name", u["Name"]))).ToList();
            var none = new Dictionary<string, object>[0];
            // The third set: the cart's source number and description for an inquiry (SI).
            var inquiry = cart == null ? none : new[] { Row("SourceNumberSI", (cart.ContainsKey("SourceNumber") ? cart["SourceNumber"] : null) ?? string.Empty,
                "DescriptionSI", (cart.ContainsKey("Description") ? cart["Description"] : null) ?? string.Empty) };
            return ErpResult.Sets(lines, header, inquiry, none, totals, units, none, none);
        }

        private Dictionary<string, object> CartAttribute(int headerId, int documentTypeId, int itemId, int attributeClassId)
        {
            return _data.Table("cartAttributes").FirstOrDefault(a => Int(a["HeaderId"]) == headerId && Int(a["DocumentTypeId"]) == documentTypeId
                && Int(a["ItemId"]) == itemId && Int(a["AttributeClassId"]) == attributeClassId);
        }

        /// <summary>The kind of document of an ERP document type (XL or Altum number).</summary>
        private static string CartDocumentKind(int documentTypeId)
        {
            switch (documentTypeId)
            {
                case 960:
                case 13:
                    return "order";
                case 8960:
                case 47:
                    return "quote";
                case 11008:
                case 54:
                    return "inquiry";
                default:
                    return null;
            }
        }

        /// <summary>The articles (with their cart positions) of the list that the customer may not buy.</summary>
        private List<Dictionary<string, object>> CartForbiddenArticles(IEnumerable articlesIds, int customerId)
        {
            return (articlesIds ?? new object[0]).Cast<object>()
                .Where(a => !CartArticleAllowed(Int(CartProperty(a, "ArticleId")), customerId))
                .Select(a => Row("ArticleId", Int(CartProperty(a, "ArticleId")), "CartPosition", CartProperty(a, "CartPosition"))).ToList();
        }

        /// <summary>Features (Feature objects) as "classId:value;...", leaving out the empty ones.</summary>
        private static string CartFeatures(IEnumerable features)
        {
            var parts = (features ?? new object[0]).Cast<object>()
                .Where(f => Int(CartProperty(f, "PTE_ClassId")) != 0 && CartProperty(f, "PTE_Value") != null)
                .Select(f => CartProperty(f, "PTE_ClassId") + ":" + CartProperty(f, "PTE_Value"));
            var text = string.Join(";", parts);
            return text.Length == 0 ? null : text;
        }

        /// <summary>A property of a row object passed as a table-valued parameter.</summary>
        private static object CartProperty(object row, string name)
        {
            return row.GetType().GetProperty(name).GetValue(row);
        }

        #endregion
    }
}
