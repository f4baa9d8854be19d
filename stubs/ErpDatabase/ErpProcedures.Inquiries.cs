// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the procedures of inquiries (documents of
// Kind "inquiry": Description, SourceNumber). States: 1 new, 2 in progress, 3 closed. XL adds an inquiry from a cart
// here (AddInquiry); Altum adds it through its API (Comarch.B2 RequestsForSalesService), which asks for the series and
// the price types here.
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerPanel.IndexServiceInterface;

namespace ErpDatabase
{
    public partial class ErpProcedures
    {
        private const int InquiryNew = 1;

        /// <summary>Inquiries of the customer (take + 1 rows).</summary>
        public ErpResult GetInquiryList(List<ResultIds> ids, byte languageId, int customerId, int state, DateTime dateFrom, DateTime dateTo,
            int skip, int take, int? customerGroupId, bool isFiltered)
        {
            return ErpResult.Sets(Page(Documents("inquiry", customerId, customerGroupId, ids, isFiltered, state, dateFrom, dateTo), skip, take)
                .Select(i => InquiryRow(i, languageId)));
        }

        /// <summary>An inquiry: its attributes, lines (Id, Position, Code, Name, Quantity, UnitId), number and state,
        /// header and the images of its articles.</summary>
        public ErpResult GetInquiryDetails(byte languageId, int customerId, int inquiryId, int? customerGroupId)
        {
            var inquiry = CustomerDocuments("inquiry", customerId, customerGroupId).FirstOrDefault(d => Int(d["Id"]) == inquiryId);
            if (inquiry == null)
                return ErpResult.Sets(null, null, null, null, null);
            var header = InquiryRow(inquiry, languageId);
            var lines = Lines(inquiry).Select(l =>
            {
                var row = LineRow(inquiry, l);
                row["Position"] = l["No"];
                row["UnitId"] = l["UnitNo"];
                return row;
            });
            return ErpResult.Sets(Attributes(inquiry), lines, new[] { Row("Number", header["Number"], "State", header["State"]) }, new[] { header }, null);
        }

        public void UpdateInquiry(int customerId, int inquiryId, string description)
        {
            var inquiry = CustomerDocument("inquiry", customerId, inquiryId);
            if (inquiry != null)
                inquiry["Description"] = description;
        }

        /// <summary>Removes a new inquiry of the customer; false when there is none (or it is being dealt with).</summary>
        public bool RemoveInquiry(int customerId, int inquiryId)
        {
            return _data.Table("documents").RemoveAll(d => Same(d["Kind"], "inquiry") && Int(d["CustomerId"]) == customerId
                && Int(d["Id"]) == inquiryId && Int(d["State"]) == InquiryNew) > 0;
        }

        /// <summary>Makes a new inquiry of the contact's cart (its items become the lines) with the customer's number
        /// and the description given, and empties the cart; answers the inquiry's Id and Number.</summary>
        public ErpResult AddInquiry(int customerId, int contactId, byte cartId, string number, string description, string sysCurrency)
        {
            var customer = Customers().First(c => Int(c["CustomerId"]) == customerId);
            var items = InquiryCartItems(customerId, contactId, cartId);
            var inquiry = NewDocument("inquiry", customerId, contactId, GroupIds(customer).FirstOrDefault(), items.Select((item, index) => Row(
                "No", index + 1, "ArticleId", item["ArticleId"], "UnitNo", item["UnitNo"] ?? 0, "Quantity", item["Quantity"], "Price", Field(item, "Price") ?? 0)));
            inquiry["SourceNumber"] = number;
            inquiry["Description"] = description;
            inquiry["Currency"] = sysCurrency;
            _data.Table("cartItems").RemoveAll(items.Contains);
            return ErpResult.Sets(new[] { Row("Id", inquiry["Id"], "Number", inquiry["Number"]) });
        }

        /// <summary>The id of the series of inquiries (Altum).</summary>
        public int GetInquiryParameters(int customerId)
        {
            return _data.Table("series").Where(s => Int(Field(s, "DocumentType")) == DocumentTypes["inquiry"][1]).Select(s => Int(s["Id"])).FirstOrDefault();
        }

        /// <summary>The price type the customer buys the article at: the type that names the customer, else the
        /// default type; 0 when the article is hidden from the customer.</summary>
        public int GetPriceTypeIdForArticle(int articleId, int customerId)
        {
            var hidden = ((Article(articleId)["HiddenFromCustomers"] as IEnumerable<object>) ?? new object[0]).Select(Int).Contains(customerId);
            var types = _data.Table("priceTypes");
            var type = types.FirstOrDefault(t => ((Field(t, "CustomerIds") as IEnumerable<object>) ?? new object[0]).Select(Int).Contains(customerId))
                ?? types.FirstOrDefault(t => Bool(Field(t, "Default")));
            return hidden || type == null ? 0 : Int(type["Id"]);
        }

        private Dictionary<string, object> InquiryRow(Dictionary<string, object> inquiry, byte languageId)
        {
            var row = DocumentRow("inquiry", inquiry, languageId);
            row["Description"] = Field(inquiry, "Description");
            row["SourceNumber"] = Field(inquiry, "SourceNumber");
            return row;
        }

        private List<Dictionary<string, object>> InquiryCartItems(int customerId, int contactId, byte cartId)
        {
            return _data.Table("cartItems").Where(i => Int(i["CustomerId"]) == customerId && Int(i["ContactId"]) == contactId && Int(i["CartId"]) == cartId).ToList();
        }

        /// <summary>Adds a document of the kind, dated now, in its first state, numbered in the kind's series of the
        /// year (the number's prefix is the one of the kind's documents).</summary>
        private Dictionary<string, object> NewDocument(string kind, int customerId, int contactId, int customerGroupId, IEnumerable<Dictionary<string, object>> lines)
        {
            var sameKind = _data.Table("documents").Where(d => Same(d["Kind"], kind)).ToList();
            var prefix = sameKind.Select(d => ((string)d["Number"]).Split('/')[0]).FirstOrDefault() ?? kind.Substring(0, 2).ToUpperInvariant();
            var year = DateTime.Now.Year;
            var document = Row("Id", _data.NextId("documents", "Id"), "Kind", kind, "CustomerId", customerId, "ContactId", contactId, "CustomerGroupId", customerGroupId,
                "State", 1, "Date", DateTime.Now, "Lines", lines.Cast<object>().ToList());
            document["Number"] = prefix + "/" + (sameKind.Count(d => Date(d["Date"]).Year == year) + 1) + "/" + year;
            _data.Table("documents").Add(document);
            return document;
        }
    }
}
