// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the procedures of quotes (documents of
// Kind "quote": ValidTo, and after an answer of the customer SourceNumber and ReasonForRejectionId). States: 1 waiting
// for an answer, 2 accepted, 3 rejected; orders made from a quote name it in QuoteId.
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerPanel.IndexServiceInterface;

namespace ErpDatabase
{
    public partial class ErpProcedures
    {
        private const int QuoteWaiting = 1;
        private const int QuoteRejected = 3;

        /// <summary>Quotes of the customer (take + 1 rows), the orders made from them and the number of quotes
        /// found. valid keeps only the quotes whose ValidTo has not passed.</summary>
        public ErpResult GetQuoteList(List<ResultIds> ids, byte languageId, int customerId, int state, bool valid, DateTime dateFrom, DateTime dateTo,
            int skip, int take, int? customerGroupId, bool isFiltered)
        {
            var quotes = Documents("quote", customerId, customerGroupId, ids, isFiltered, state, dateFrom, dateTo)
                .Where(q => !valid || Date(Field(q, "ValidTo")) >= DateTime.Today).ToList();
            var page = Page(quotes, skip, take).ToList();
            var pageIds = page.Select(q => Int(q["Id"])).ToList();
            var orders = _data.Table("documents").Where(o => Same(o["Kind"], "order") && pageIds.Contains(Int(Field(o, "QuoteId"))))
                .Select(o => Row("Id", o["Id"], "Number", o["Number"], "DocumentId", Field(o, "QuoteId")));
            return ErpResult.Sets(page.Select(q => QuoteRow(q, languageId)), orders, new[] { Row("Number", quotes.Count) });
        }

        /// <summary>A quote: its attributes, VAT values, number and state, header (with the display settings),
        /// lines and the images of its articles.</summary>
        public ErpResult GetQuoteDetails(byte languageId, int customerId, int contactId, int quoteId, int? customerGroupId, bool? showCode, bool? showState)
        {
            var quote = CustomerDocument("quote", customerId, quoteId);
            if (quote == null)
                return ErpResult.Sets(null, null, null, null, null, null);
            var settings = _data.Table("globalConfiguration").First();
            var header = QuoteRow(quote, languageId);
            foreach (var pair in Row("PaymentForm", Field(quote, "PaymentForm"), "DeliveryMethod", Field(quote, "DeliveryMethod"), "Description", Field(quote, "Description"),
                "Precision", settings["Precision"], "ShowCode", showCode ?? settings["ShowCode"], "ShowState", showState ?? settings["ShowState"],
                "StateAvailableColor", settings["StateAvailableColor"], "StateNoneColor", settings["StateNoneColor"]))
                header[pair.Key] = pair.Value;
            var lines = Lines(quote).Select(l =>
            {
                var row = LineRow(quote, l);
                row["StockLevel"] = StockLevel(l["ArticleId"]);
                row["Type"] = 1;
                row["FromBinary"] = Field(Article(l["ArticleId"]), "BinaryDataId");
                return row;
            });
            return ErpResult.Sets(Attributes(quote), TaxValues(quote), new[] { Row("Number", quote["Number"], "State", header["State"]) },
                new[] { header }, lines, null);
        }

        /// <summary>The customer's answer to a quote that waits for one: accepted with the customer's number, or
        /// rejected with a reason from the reasons for rejection. False when the quote is not the customer's, has
        /// been answered or the rejection has no known reason.</summary>
        public bool UpdateQuoteState(int customerId, int quoteId, string sourceNumber, short stateId, short? reasonForRejectionId)
        {
            var quote = CustomerDocument("quote", customerId, quoteId);
            if (quote == null || Int(quote["State"]) != QuoteWaiting || stateId == QuoteWaiting
                || !_data.Table("documentStates").Any(s => Int(Field(s, "DocumentType")) == DocumentType("quote") && Int(s["Id"]) == stateId))
                return false;
            var rejected = stateId == QuoteRejected;
            if (rejected && !_data.Table("dictionaryCategories").Any(d => Int(d["DictionaryId"]) == CustomerPanel.Data.Helpers.Dictionary.FiascoCodes && Int(d["Id"]) == reasonForRejectionId))
                return false;
            quote["State"] = (int)stateId;
            quote["SourceNumber"] = sourceNumber;
            quote["ReasonForRejectionId"] = rejected ? (int?)reasonForRejectionId : null;
            return true;
        }

        private Dictionary<string, object> QuoteRow(Dictionary<string, object> quote, byte languageId)
        {
            var row = DocumentRow("quote", quote, languageId);
            row["ValidTo"] = Date(Field(quote, "ValidTo"));
            row["SourceNumber"] = Field(quote, "SourceNumber");
            return row;
        }

        /// <summary>The stock of an article in all warehouses, in base units.</summary>
        private decimal StockLevel(object articleId)
        {
            return ((Article(articleId)["Stock"] as IEnumerable<object>) ?? new object[0]).Cast<Dictionary<string, object>>().Sum(s => Dec(s["Quantity"]));
        }
    }
}
