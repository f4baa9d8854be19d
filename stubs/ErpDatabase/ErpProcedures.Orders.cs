// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the procedures of the orders. Orders are
// the documents of kind "order" (state 1 new, 2 confirmed, in progress, 3 closed); a customer sees the orders of all
// its contacts. An order is placed from a cart: the XL panel writes it through the XL API (cdn_api, with the login,
// header, lines and attributes that AddOrderOrGetApiParameters gives), the Altum panel through AddApiOrder; both go
// through Erp.ErpStore, which numbers them. Callers hold ErpData.SyncRoot.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ErpDatabase
{
    public partial class ErpProcedures
    {
        #region Orders: lists and details

        /// <summary>A page (take + 1 rows) of the customer's orders in a state (all for -1) and dates, limited to the
        /// documents found by the search when it ran; then the quotes the orders came from and the count per state.</summary>
        public ErpResult GetOrderList(IEnumerable ids, byte languageId, int customerId, int contactId, int state, DateTime dateFrom, DateTime dateTo, int skip, int take, bool isFiltered)
        {
            var found = (ids ?? new object[0]).Cast<object>().Select(i => Int(CartProperty(i, "ResultId"))).ToList();
            var orders = CustomerOrders(customerId, dateFrom, dateTo).Where(o => (!isFiltered && found.Count == 0) || found.Contains(Int(o["Id"]))).ToList();
            var page = Page(orders.Where(o => state < 0 || Int(o["State"]) == state), skip, take).ToList();
            var quotes = page.SelectMany(o => OrderRelatedQuotes(o).Select(q => Row("DocumentId", o["Id"], "Id", q["Id"], "Number", q["Number"]))).ToList();
            var counts = orders.GroupBy(o => Int(o["State"])).Select(g => Row("State", g.Key, "Count", g.Count())).ToList();
            return ErpResult.Sets(page.Select(o => OrderRow(o, languageId)).ToList(), quotes, counts);
        }

        /// <summary>The lines of the customer's new and confirmed orders, limited to the articles and documents found by
        /// the search; second set the number of lines and whether images are shown.</summary>
        public ErpResult GetPendingList(IEnumerable artIds, IEnumerable docIds, byte languageId, int customerId, DateTime dateFrom, DateTime dateTo, int skip, int take, bool? showImages, bool? showCode)
        {
            var articles = (artIds ?? new object[0]).Cast<object>().Select(i => Int(CartProperty(i, "ResultId"))).ToList();
            var documents = (docIds ?? new object[0]).Cast<object>().Select(i => Int(CartProperty(i, "ResultId"))).ToList();
            var lines = CustomerOrders(customerId, dateFrom, dateTo).Where(o => Int(o["State"]) != 3)
                .Where(o => documents.Count == 0 || documents.Contains(Int(o["Id"])))
                .SelectMany(o => Lines(o).Where(l => articles.Count == 0 || articles.Contains(Int(l["ArticleId"])))
                    .Select(l => OrderLineRow(o, l, showCode != false))).ToList();
            return ErpResult.Sets(Page(lines, skip, take).ToList(), new[] { Row("Number", lines.Count, "ShowImages", showImages ?? false) });
        }

        /// <summary>An order of the customer: its details as name and value, attachments (none), VAT summary, header,
        /// lines; nothing for an order of another customer.</summary>
        public ErpResult GetOrderDetails(byte languageId, int customerId, int contactId, int orderId, bool? showCode, int? precision)
        {
            var none = new Dictionary<string, object>[0];
            var order = CustomerOrders(customerId, DateTime.MinValue, DateTime.MaxValue).FirstOrDefault(o => Int(o["Id"]) == orderId);
            if (order == null)
                return ErpResult.Sets(none, none, none, none, none, none, none, none);
            var header = OrderRow(order, languageId);
            header["ShowCode"] = showCode != false;
            var details = new[] { "Number", "Date", "StateName", "SourceNumber" }.Select(k => Row("Name", k, "Value", Convert.ToString(header[k]))).ToList();
            var lines = Lines(order).Select(l => OrderLineRow(order, l, showCode != false)).ToList();
            foreach (var line in lines)
                line["Precision"] = (byte)(precision ?? 2);
            var taxes = lines.GroupBy(l => l["Vat"]).Select(g => Row("Vat", g.Key, "NetValue", g.Sum(l => (decimal)l["NetValue"]), "GrossValue", g.Sum(l => (decimal)l["GrossValue"]))).ToList();
            return ErpResult.Sets(details, none, taxes, new[] { header }, lines, none, none, none);
        }

        #endregion

        #region Orders: confirm, close, remove

        /// <summary>The customer's credit limit (CreditLimit of the customer, none when unset) against its open orders.</summary>
        public ErpResult GetCreditLimitProperties(int customerId, int contactId)
        {
            return ErpResult.Sets(new[] { Row("ExceededCreditLimit", OrderCreditLimitExceeded(customerId), "CreditLimitMode", 0) });
        }

        public ErpResult CheckCreditLimitWarning(int customerId)
        {
            return ErpResult.Sets(new[] { Row("IsWarning", OrderCreditLimitExceeded(customerId)) });
        }

        /// <summary>Confirms a new order of the customer (state 2).</summary>
        public bool ConfirmOrder(int customerId, int contactId, int orderId)
        {
            return OrderChangeState(customerId, orderId, 1, 2);
        }

        /// <summary>Closes a new or confirmed order of the customer (state 3).</summary>
        public bool CloseOrder(int customerId, int orderId)
        {
            return OrderChangeState(customerId, orderId, 1, 3) || OrderChangeState(customerId, orderId, 2, 3);
        }

        /// <summary>Removes a new order of the customer.</summary>
        public bool RemoveOrder(int customerId, int orderId)
        {
            return _data.Table("documents").RemoveAll(d => Same(d["Kind"], "order") && Int(d["Id"]) == orderId && Int(d["CustomerId"]) == customerId && Int(d["State"]) == 1) > 0;
        }

        #endregion

        #region Orders: placing an order from a cart

        /// <summary>Whether the cart may become an order. XL (which sends the cart's articles): the articles the customer
        /// may not buy, then whether delivery or payment is missing, then whether a line exceeds the stock while ordering
        /// above the stock is blocked; Altum (no articles): the last two only.</summary>
        public ErpResult CheckOrderPermission(int customerId, int contactId, int cartId, IEnumerable articlesIds, int? aboveAvailableStockLevel)
        {
            var cart = FindCart(customerId, contactId, cartId);
            var missing = cart == null || Int(cart["DeliveryMethodId"]) == 0 || Int(cart["PaymentFormId"]) == 0;
            var above = aboveAvailableStockLevel ?? Int(_data.Table("globalConfiguration").Select(g => g["AboveAvailableStockLevel"]).FirstOrDefault());
            var exceeded = above == 0 && CartItemsOf(cart).Any(i => CartItemExceedsStock(cart, i));
            var delivery = new[] { Row("DeliveryMethodAndPaymentFormAreEmpty", missing) };
            var stock = new[] { Row("ExceededStockLevelAndOrderingIsBlocked", exceeded) };
            if (articlesIds == null)
                return ErpResult.Sets(delivery, stock);
            return ErpResult.Sets(CartForbiddenArticles(articlesIds, customerId), delivery, stock);
        }

        /// <summary>What the XL API needs to write the order of a cart: the login (first set), the header, the lines (in
        /// their units, with prices per unit) and the header's attributes. Nothing for an empty cart.</summary>
        public ErpResult AddOrderOrGetApiParameters(int customerId, int contactId, byte cartId)
        {
            var none = new Dictionary<string, object>[0];
            var cart = FindCart(customerId, contactId, cartId);
            var items = CartItemsOf(cart);
            if (items.Count == 0)
                return ErpResult.Sets(none, none, none, none);
            var login = _data.Table("xlApiLogin").Select(o => Row("Operator", o["Operator"], "Password", o["Password"], "Database", Erp.ErpStore.NameOf(_data.SyncRoot), "KeyServer", o["KeyServer"])).Take(1).ToList();
            var header = Row("CartId", (int)cartId, "CustomerAddressGIDFirm", 0, "GeneralCustomerId", customerId, "CustomerPayerType", 32, "CustomerPayerId", customerId,
                "AddressType", 864, "AddressId", Int(cart["AddressId"]), "Description", cart["Description"] ?? string.Empty,
                "DeliveryMethod", _data.Table("deliveryMethods").Where(d => Int(d["Id"]) == Int(cart["DeliveryMethodId"])).Select(d => (string)d["Name"]).FirstOrDefault() ?? string.Empty,
                "CompletionEntirely", Int(cart["CompletionEntirely"]), "ReceiptDate", OrderClarionDate(cart["ReceiptDate"]), "PaymentDate", OrderClarionDate(cart["PaymentDate"]),
                "WarehouseId", Int(cart["WarehouseId"]), "WarehouseGIDFirm", 0, "VatDirection", "N", "SourcePrefix", string.Empty, "SourceNumber", cart["SourceNumber"] ?? string.Empty,
                "OrderSerieName", string.Empty, "IssueOperator", login.Select(l => l["Operator"]).FirstOrDefault(), "IssueOperatorGIDFirm", 0, "Currency", CartCurrency,
                "PaymentFormId", Int(cart["PaymentFormId"]), "StockFromWarehouse", 0, "AboveAvailableStockLevel", 0, "IsConfirm", 0);
            var lines = items.Select(i =>
            {
                var line = CartLine(i);
                var features = ((string)i["Features"] ?? string.Empty).Split(';').Select(f => f.Split(new[] { ':' }, 2)).FirstOrDefault(f => f.Length == 2);
                return Row("Id", i["ItemId"], "ArticleId", Int(i["ArticleId"]), "Quantity", line["Quantity"], "FinalPrice", line["SubtotalPrice"], "BasePrice", line["SubtotalPrice"],
                    "Discount", 0m, "Currency", CartCurrency, "IsUnitTotal", true, "AuxiliaryUnit", line["AuxiliaryUnit"], "UnitFormat", 0, "UnitType", Int(i["UnitNo"]) == 0 ? 0 : 1,
                    "Numerator", line["Numerator"], "Denominator", line["Denominator"], "FeatureClassId", features == null ? 0 : Int(features[0]), "Feature", features == null ? string.Empty : features[1],
                    "Description", i["Description"] ?? string.Empty, "Block", CartItemExceedsStock(cart, i), "FromQuote", i["FromQuote"] == null ? null : Convert.ToString(i["FromQuote"]));
            }).ToList();
            return ErpResult.Sets(login, new[] { header }, lines, OrderAttributes(cart, 0));
        }

        /// <summary>The attributes set on the cart's header (itemId 0) or line for the document type: class name and value.</summary>
        public ErpResult GetAttributesToFill(int dictionaryLangId, int customerId, int contactId, byte cartId, int documentTypeId, int itemId)
        {
            var cart = FindCart(customerId, contactId, cartId);
            return ErpResult.Sets(cart == null ? new List<Dictionary<string, object>>() : OrderAttributes(cart, itemId, documentTypeId));
        }

        /// <summary>Writes the order of the cart (the Altum API's sales order) and empties the cart; answers its id and number.</summary>
        public ErpResult AddApiOrder(byte languageId, int customerId, int contactId, byte cartId, int? customerGroupId)
        {
            var cart = FindCart(customerId, contactId, cartId);
            var items = CartItemsOf(cart);
            if (items.Count == 0)
                throw new InvalidOperationException("The cart " + cartId + " is empty.");
            var database = Erp.ErpStore.Find(Erp.ErpStore.NameOf(_data.SyncRoot));
            var lines = items.Select((i, n) => (object)Row("No", n + 1, "ArticleId", Int(i["ArticleId"]), "UnitNo", Int(i["UnitNo"]), "Quantity", Convert.ToDecimal(i["Quantity"]),
                "Price", Convert.ToDecimal(i["Price"]), "Feature", i["Features"], "Description", i["Description"])).ToList();
            var order = database.AddOrder(Row("Id", database.NextDocumentId(new int[0]), "CustomerId", customerId, "ContactId", contactId, "CustomerGroupId", customerGroupId, "State", 1,
                "Lines", lines, "Description", cart["Description"], "SourceNumber", cart["SourceNumber"], "PaymentFormId", cart["PaymentFormId"],
                "DeliveryMethodId", cart["DeliveryMethodId"], "AddressId", cart["AddressId"], "WarehouseId", cart["WarehouseId"], "Currency", CartCurrency));
            foreach (var attribute in OrderAttributes(cart, 0))
                Erp.ErpStore.Database.AddAttribute(order, 0, (string)attribute["Name"], (string)attribute["Value"]);
            foreach (var quote in items.Where(i => i["FromQuote"] != null).Select(i => Int(i["FromQuote"])).Distinct())
                AddRelatedQuote(Int(order["Id"]), quote);
            RemoveCart(customerId, contactId, cartId, customerGroupId);
            return ErpResult.Sets(new[] { Row("Id", order["Id"], "Number", order["Number"]) });
        }

        /// <summary>Sets an attribute already on the document (or its line gidNo); false when it has none of that class.</summary>
        public bool UpdateXLAttribute(int gidType, int gidNumber, int gidNo, string className, string value)
        {
            var attribute = OrderAttribute(gidNumber, gidNo, className);
            if (attribute != null)
                attribute["Value"] = value;
            return attribute != null;
        }

        /// <summary>Sets an attribute of the order's header given by its class; false when the order does not exist.</summary>
        public bool UpdateAltumAttribute(int objectId, short objectTypeId, int attributeClassId, string value, short type)
        {
            var order = _data.Table("documents").FirstOrDefault(d => Same(d["Kind"], "order") && Int(d["Id"]) == objectId);
            var className = _data.Table("attributeClasses").Where(a => Int(a["Id"]) == attributeClassId).Select(a => (string)a["Name"]).FirstOrDefault();
            if (order == null || className == null)
                return false;
            if (!UpdateXLAttribute(960, objectId, 0, className, value))
                Erp.ErpStore.Database.AddAttribute(order, 0, className, value);
            return true;
        }

        /// <summary>Records that the order came from the quote.</summary>
        public void AddRelatedQuote(int gidNumber, int fromQuote)
        {
            var order = _data.Table("documents").FirstOrDefault(d => Same(d["Kind"], "order") && Int(d["Id"]) == gidNumber);
            if (order == null)
                return;
            if (!(order.ContainsKey("RelatedQuotes") && order["RelatedQuotes"] is IList))
                order["RelatedQuotes"] = new List<object>();
            if (!((IList)order["RelatedQuotes"]).Cast<object>().Any(q => Int(q) == fromQuote))
                ((IList)order["RelatedQuotes"]).Add(fromQuote);
        }

        /// <summary>Ends the cart that became the document: the document is the contact's, the cart is removed. Answers
        /// the document's id and number.</summary>
        public ErpResult CloseDocument(int customerId, int contactId, byte cartId, int documentTypeId, int documentId, bool getDocumentNumber, int? customerGroupId)
        {
            var document = _data.Table("documents").FirstOrDefault(d => Int(d["Id"]) == documentId && Int(d["CustomerId"]) == customerId && Same(d["Kind"], CartDocumentKind(documentTypeId)));
            if (document == null)
                throw new InvalidOperationException("There is no document " + documentId + " of the customer.");
            document["ContactId"] = contactId;
            document["CustomerGroupId"] = customerGroupId;
            RemoveCart(customerId, contactId, cartId, customerGroupId);
            return ErpResult.Sets(new[] { Row("Id", documentId, "Number", getDocumentNumber ? document["Number"] : null) });
        }

        /// <summary>For the mail of a document: the addresses and the mail server (first set), the header, the lines,
        /// and whether prices and delivery are shown.</summary>
        public ErpResult GetParametersToEmail(byte languageId, int customerId, int contactId, int documentTypeId, int documentId)
        {
            var none = new Dictionary<string, object>[0];
            var document = _data.Table("documents").FirstOrDefault(d => Int(d["Id"]) == documentId && Int(d["CustomerId"]) == customerId && Same(d["Kind"], CartDocumentKind(documentTypeId)));
            if (document == null)
                return ErpResult.Sets(none, none, none, none);
            var header = OrderRow(document, languageId);
            header.Remove("Id");
            header.Remove("State");
            var lines = Lines(document).Select(l => OrderLineRow(document, l, true))
                .Select(l => Row("LineNo", l["No"], "Code", l["Code"], "Name", l["Name"], "Quantity", l["Quantity"], "Unit", l["AuxiliaryUnit"], "UnitPrice", l["Price"], "LineValue", l["NetValue"])).ToList();
            // The mail puts every value in its text: none may be null.
            foreach (var row in lines.Concat(new[] { header }))
                foreach (var key in row.Keys.ToList())
                    row[key] = row[key] ?? string.Empty;
            return ErpResult.Sets(OrderEmailRows(customerId, contactId), new[] { header }, lines,
                new[] { Row("PricePermission", true, "DeliveryPermission", true) });
        }

        /// <summary>The addresses of the customer and the contact, with the mail server settings.</summary>
        public ErpResult GetEmailParameters(int customerId, int contactId)
        {
            return ErpResult.Sets(OrderEmailRows(customerId, contactId));
        }

        #endregion

        #region Orders: helpers

        private IEnumerable<Dictionary<string, object>> CustomerOrders(int customerId, DateTime dateFrom, DateTime dateTo)
        {
            return _data.Table("documents").Where(d => Same(d["Kind"], "order") && Int(d["CustomerId"]) == customerId)
                .Where(d => Convert.ToDateTime(d["Date"]).Date >= dateFrom.Date && Convert.ToDateTime(d["Date"]).Date <= dateTo.Date)
                .OrderByDescending(d => Convert.ToDateTime(d["Date"])).ThenByDescending(d => Int(d["Id"]));
        }

        private IEnumerable<Dictionary<string, object>> OrderRelatedQuotes(Dictionary<string, object> order)
        {
            var ids = ((order.ContainsKey("RelatedQuotes") ? order["RelatedQuotes"] as IEnumerable : null) ?? new object[0]).Cast<object>().Select(Int).ToList();
            return _data.Table("documents").Where(d => Same(d["Kind"], "quote") && ids.Contains(Int(d["Id"])));
        }

        /// <summary>An order's header with its state's name, delivery, payment and values (net and gross).</summary>
        private Dictionary<string, object> OrderRow(Dictionary<string, object> order, byte languageId)
        {
            var lines = Lines(order).Select(l => OrderLineRow(order, l, true)).ToList();
            var stateKey = _data.Table("documentFilterStates").Where(s => Int(s["DocumentType"]) == 960 && Int(s["DFV_Id"]) == Int(order["State"])).Select(s => (string)s["DFV_ResourceKey"]).FirstOrDefault();
            var contact = ContactById(Int(order["CustomerId"]), Int(order["ContactId"]));
            var delivery = order.ContainsKey("DeliveryMethodId") ? _data.Table("deliveryMethods").Where(d => Int(d["Id"]) == Int(order["DeliveryMethodId"])).Select(d => d["Name"]).FirstOrDefault() : null;
            return Row("Id", order["Id"], "Number", order["Number"], "Date", Convert.ToDateTime(order["Date"]).ToString("yyyy-MM-dd"), "State", Int(order["State"]),
                "StateName", stateKey == null ? null : GetResource(languageId, stateKey), "Contact", contact == null ? null : contact["Name"],
                "NetValue", lines.Sum(l => (decimal)l["NetValue"]), "GrossValue", lines.Sum(l => (decimal)l["GrossValue"]), "Currency", CartCurrency,
                "DeliveryMethod", delivery ?? (order.ContainsKey("DeliveryMethod") ? order["DeliveryMethod"] : null) ?? string.Empty,
                "PaymentForm", _data.Table("paymentForms").Where(p => order.ContainsKey("PaymentFormId") && Int(p["Id"]) == Int(order["PaymentFormId"])).Select(p => p["Name"]).FirstOrDefault() ?? string.Empty,
                "Description", order.ContainsKey("Description") ? order["Description"] ?? string.Empty : string.Empty,
                "SourceNumber", order.ContainsKey("SourceNumber") ? order["SourceNumber"] ?? string.Empty : string.Empty);
        }

        private Dictionary<string, object> OrderLineRow(Dictionary<string, object> order, Dictionary<string, object> line, bool showCode)
        {
            var article = FindArticle(line["ArticleId"]);
            var unit = CartUnit(article, line["UnitNo"]) ?? CartUnit(article, 0);
            var quantity = Convert.ToDecimal(line["Quantity"]);
            var price = Convert.ToDecimal(line["Price"]);
            var vat = Convert.ToDecimal(article["Vat"]);
            var net = Math.Round(quantity * price, 2);
            return Row("DocumentId", order["Id"], "Number", order["Number"], "Date", Convert.ToDateTime(order["Date"]).ToString("yyyy-MM-dd"), "No", Int(line["No"]),
                "ArticleId", article["Id"], "Code", showCode ? article["Code"] : null, "Name", article["Name"], "ImageId", article["BinaryDataId"], "Quantity", quantity,
                "AuxiliaryUnit", unit["Name"], "UnitConversion", Int(unit["Numerator"]) + "/" + Int(unit["Denominator"]) + " " + article["Unit"], "Price", price, "Vat", vat,
                "NetValue", net, "GrossValue", Math.Round(net * (100 + vat) / 100, 2), "Currency", CartCurrency,
                "Feature", line.ContainsKey("Feature") ? line["Feature"] ?? string.Empty : string.Empty, "Description", line.ContainsKey("Description") ? line["Description"] ?? string.Empty : string.Empty);
        }

        private bool OrderChangeState(int customerId, int orderId, int from, int to)
        {
            var order = _data.Table("documents").FirstOrDefault(d => Same(d["Kind"], "order") && Int(d["Id"]) == orderId && Int(d["CustomerId"]) == customerId && Int(d["State"]) == from);
            if (order != null)
                order["State"] = to;
            return order != null;
        }

        private bool OrderCreditLimitExceeded(int customerId)
        {
            var customer = Customers().FirstOrDefault(c => Int(c["CustomerId"]) == customerId);
            if (customer == null || !customer.ContainsKey("CreditLimit") || customer["CreditLimit"] == null)
                return false;
            var open = CustomerOrders(customerId, DateTime.MinValue, DateTime.MaxValue).Where(o => Int(o["State"]) != 3).Sum(o => (decimal)OrderRow(o, 1)["GrossValue"]);
            return open > Convert.ToDecimal(customer["CreditLimit"]);
        }

        /// <summary>A date as the XL API counts days (from 28 December 1800); 0 for none.</summary>
        private static int OrderClarionDate(object date)
        {
            return date == null ? 0 : (Convert.ToDateTime(date).Date - new DateTime(1800, 12, 28)).Days;
        }

        /// <summary>The attribute values set on the cart for a document type (the sales order by default) and line.</summary>
        private List<Dictionary<string, object>> OrderAttributes(Dictionary<string, object> cart, int itemId, int documentTypeId = 0)
        {
            return _data.Table("cartAttributes").Where(a => Int(a["HeaderId"]) == Int(cart["HeaderId"]) && Int(a["ItemId"]) == itemId
                    && (documentTypeId == 0 ? CartDocumentKind(Int(a["DocumentTypeId"])) == "order" : Int(a["DocumentTypeId"]) == documentTypeId))
                .Select(a => Row("AttributeClassId", a["AttributeClassId"], "Value", a["Value"],
                    "Name", _data.Table("attributeClasses").Where(c => Int(c["Id"]) == Int(a["AttributeClassId"])).Select(c => c["Name"]).FirstOrDefault(),
                    "Type", _data.Table("attributeClasses").Where(c => Int(c["Id"]) == Int(a["AttributeClassId"])).Select(c => c["Type"]).FirstOrDefault())).ToList();
        }

        private Dictionary<string, object> OrderAttribute(int orderId, int lineNo, string className)
        {
            var order = _data.Table("documents").FirstOrDefault(d => Same(d["Kind"], "order") && Int(d["Id"]) == orderId);
            var attributes = order == null || !order.ContainsKey("Attributes") ? null : order["Attributes"] as IEnumerable;
            return (attributes ?? new object[0]).Cast<Dictionary<string, object>>().FirstOrDefault(a => Int(a["LineNo"]) == lineNo && Same(a["Class"], className));
        }

        private List<Dictionary<string, object>> OrderEmailRows(int customerId, int contactId)
        {
            var customer = Customers().FirstOrDefault(c => Int(c["CustomerId"]) == customerId);
            var contact = ContactById(customerId, contactId);
            return EmailConfigurationRows().Select(r =>
            {
                r["CustomerEMail"] = customer == null ? string.Empty : customer["Email"] ?? string.Empty;
                r["ContactEMail"] = contact == null ? string.Empty : contact["Email"] ?? string.Empty;
                r["SupervisionEMail"] = r["ConfirmAddressSMTP"] ?? string.Empty;
                r["CanvasserEMail"] = string.Empty;
                return r;
            }).ToList();
        }

        #endregion
    }
}
