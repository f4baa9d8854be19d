// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the procedures of complaints (documents of
// Kind "complaint": Description, SourceNumber; each line names the purchase document line it is about
// (SourceDocumentId, SourceDocumentNo), the customer's Reason, the RequestId (dictionary of complaint requests),
// AdditionalInformation and the Operations done on it). States: 1 new, 2 in progress, 3 closed. What a customer can
// complain about are the lines of its purchase documents: the invoices among the payments (documents with lines).
using System;
using System.Collections.Generic;
using System.Linq;
using CustomerPanel.Data.Model;
using CustomerPanel.IndexServiceInterface;

namespace ErpDatabase
{
    public partial class ErpProcedures
    {
        /// <summary>Complaints of the customer (take + 1 rows), the documents they are about and their number.</summary>
        public ErpResult GetComplaintList(List<ResultIds> ids, byte languageId, int customerId, int contactId, short status, DateTime dateFrom, DateTime dateTo,
            int skip, int take, bool isFiltered)
        {
            var complaints = Documents("complaint", customerId, null, ids, isFiltered, status, dateFrom, dateTo);
            var page = Page(complaints, skip, take).ToList();
            return ErpResult.Sets(page.Select(c => ComplaintRow(c, languageId)), page.SelectMany(ComplaintSources), new[] { Row("Number", complaints.Count) });
        }

        /// <summary>The articles of the customer's purchase documents (of one document, when given) dated within the
        /// range (take + 1 rows), and their number.</summary>
        public ErpResult GetArticlesComplaintList(List<ResultIds> ids, int customerId, int? documentId, DateTime dateFrom, DateTime dateTo, int skip, int take,
            bool? showCode)
        {
            var found = new HashSet<int>((ids ?? new List<ResultIds>()).Select(i => i.ResultId));
            var lines = PurchaseDocuments(customerId).Where(d => documentId == null || Int(d["Id"]) == documentId)
                .Where(d => Date(d["Date"]) >= dateFrom.Date && Date(d["Date"]) < dateTo.Date.AddDays(1))
                .SelectMany(d => Lines(d).Select(l => PurchaseLineRow(d, l)))
                .Where(l => found.Count == 0 || found.Contains(Int(l["Id"]))).ToList();
            if (!(showCode ?? Bool(_data.Table("globalConfiguration").First()["ShowCode"])))
                lines.ForEach(l => l.Remove("Code"));
            return ErpResult.Sets(Page(lines, skip, take), new[] { Row("Number", lines.Count) });
        }

        /// <summary>The chosen lines of purchase documents that exist (CPT_ItemId, CPT_SourceDocumentId, CPT_No) and
        /// a text of each.</summary>
        public ErpResult GetItemsComplaint(byte languageId, int customerId, int contactId, List<ItemsComplaint> itemsComplaint)
        {
            var lines = (itemsComplaint ?? new List<ItemsComplaint>()).Select(i => new { Item = i, Line = PurchaseLine(customerId, i.CPT_SourceDocumentId, i.CPT_No) })
                .Where(x => x.Line != null && Int(x.Line["Id"]) == x.Item.CPT_ItemId).ToList();
            return ErpResult.Sets(lines.Select(x => Row("CPT_ItemId", x.Item.CPT_ItemId, "CPT_SourceDocumentId", x.Item.CPT_SourceDocumentId, "CPT_No", x.Item.CPT_No)),
                lines.Select(x => Row("Text", "[" + x.Line["Code"] + "] " + x.Line["Name"] + " " + x.Line["Number"] + " " + x.Line["No"])));
        }

        /// <summary>A complaint: header, the documents it is about, images, its lines with their articles, the lines
        /// with their requests and the operations done on each line.</summary>
        public ErpResult GetComplaintDetails(byte languageId, int customerId, int contactId, int complaintId)
        {
            var complaint = CustomerDocument("complaint", customerId, complaintId);
            if (complaint == null)
                return ErpResult.Sets(null, null, null, null, null, null);
            var lines = Lines(complaint);
            return ErpResult.Sets(new[] { ComplaintRow(complaint, languageId) }, ComplaintSources(complaint), null,
                lines.Select(l => LineRow(complaint, l)),
                lines.Select(l => Row("Id", l["No"], "ArticleId", l["ArticleId"], "Quantity", Dec(l["Quantity"]), "Reason", Field(l, "Reason"),
                    "Request", DictionaryName(_data.Table("dictionaryCategories").FirstOrDefault(d => Int(d["DictionaryId"]) == CustomerPanel.Data.Helpers.Dictionary.RequestCompleint && Int(d["Id"]) == Int(Field(l, "RequestId")))
                        ?? Row("Names", new Dictionary<string, object>()), languageId), "AdditionalInformation", Field(l, "AdditionalInformation"))),
                lines.SelectMany(l => ((Field(l, "Operations") as IEnumerable<object>) ?? new object[0]).Cast<Dictionary<string, object>>().Select(o => Row("Id", l["No"],
                    "OperationId", o["OperationId"], "Date", Date(o["Date"]), "State", o["State"], "Name", o["Name"], "Description", Field(o, "Description")))));
        }

        /// <summary>The customer's purchase documents dated within the range.</summary>
        public ErpResult GetPurchaseDocuments(List<ResultIds> ids, byte languageId, int customerId, DateTime dateFrom, DateTime dateTo)
        {
            var found = new HashSet<int>((ids ?? new List<ResultIds>()).Select(i => i.ResultId));
            return ErpResult.Sets(PurchaseDocuments(customerId).Where(d => found.Count == 0 || found.Contains(Int(d["Id"])))
                .Where(d => Date(d["Date"]) >= dateFrom.Date && Date(d["Date"]) < dateTo.Date.AddDays(1)).OrderByDescending(d => Date(d["Date"]))
                .Select(d => Row("Id", d["Id"], "Type", DocumentType("payment", d), "Number", d["Number"], "Date", Date(d["Date"]))));
        }

        /// <summary>Adds a complaint of one article. When it names a purchase document line, that line must be the
        /// customer's, of the article and hold at least the quantity; the request must be a complaint request.
        /// Answers the new complaint's number, or nothing when it was not added.</summary>
        public ErpResult AddComplaint(int customerId, int contactId, string sourceNumber, string description, int? sourceDocumentTypeId, int? sourceDocumentId,
            short? sourceDocumentNo, decimal quantity, string reason, int request, string additionalInformation, int articleId, string foreignPrefix)
        {
            var line = sourceDocumentId.HasValue ? PurchaseLine(customerId, sourceDocumentId.Value, sourceDocumentNo ?? 0) : null;
            if (quantity <= 0 || (sourceDocumentId.HasValue && (line == null || Int(line["Id"]) != articleId || Dec(line["Quantity"]) < quantity))
                || !_data.Table("dictionaryCategories").Any(d => Int(d["DictionaryId"]) == CustomerPanel.Data.Helpers.Dictionary.RequestCompleint && Int(d["Id"]) == request))
                return ErpResult.Sets(new Dictionary<string, object>[0]);
            var customer = Customers().First(c => Int(c["CustomerId"]) == customerId);
            var complaint = NewDocument("complaint", customerId, contactId, GroupIds(customer).FirstOrDefault(), new[] { Row("No", 1, "ArticleId", articleId,
                "UnitNo", line == null ? 0 : line["UnitNo"], "Quantity", quantity, "Price", line == null ? 0m : Field(line, "Price"), "SourceDocumentId", sourceDocumentId,
                "SourceDocumentNo", (int?)sourceDocumentNo, "Reason", reason, "RequestId", request, "AdditionalInformation", additionalInformation,
                "Operations", new List<object>()) });
            complaint["SourceNumber"] = string.IsNullOrEmpty(sourceNumber) ? sourceNumber : foreignPrefix + sourceNumber;
            complaint["Description"] = description;
            return ErpResult.Sets(new[] { Row("Number", complaint["Number"]) });
        }

        private Dictionary<string, object> ComplaintRow(Dictionary<string, object> complaint, byte languageId)
        {
            var row = DocumentRow("complaint", complaint, languageId);
            row["Description"] = Field(complaint, "Description");
            row["SourceNumber"] = Field(complaint, "SourceNumber");
            return row;
        }

        /// <summary>The purchase documents a complaint's lines are about (DocumentId is the complaint).</summary>
        private IEnumerable<Dictionary<string, object>> ComplaintSources(Dictionary<string, object> complaint)
        {
            return Lines(complaint).Where(l => Field(l, "SourceDocumentId") != null).Select(l => Int(Field(l, "SourceDocumentId"))).Distinct()
                .Select(id => _data.Table("documents").FirstOrDefault(d => Int(d["Id"]) == id)).Where(d => d != null)
                .Select(d => Row("DocumentId", complaint["Id"], "Id", d["Id"], "Type", DocumentType("payment", d), "Number", d["Number"]));
        }

        private IEnumerable<Dictionary<string, object>> PurchaseDocuments(int customerId)
        {
            return CustomerDocuments("payment", customerId, null).Where(d => Lines(d).Count > 0);
        }

        /// <summary>A line of a purchase document with its document's number, date and type.</summary>
        private Dictionary<string, object> PurchaseLineRow(Dictionary<string, object> document, Dictionary<string, object> line)
        {
            var row = LineRow(document, line);
            row["Number"] = document["Number"];
            row["Date"] = Date(document["Date"]);
            row["DocumentType"] = DocumentType("payment", document);
            return row;
        }

        private Dictionary<string, object> PurchaseLine(int customerId, int documentId, int no)
        {
            return PurchaseDocuments(customerId).Where(d => Int(d["Id"]) == documentId)
                .SelectMany(d => Lines(d).Where(l => Int(l["No"]) == no).Select(l => PurchaseLineRow(d, l))).FirstOrDefault();
        }
    }
}
