// Stand-in for the ERP's SQL database (the CustomerPanel schema), in memory: the procedures shared by all document
// kinds (states and category dictionaries) and the helpers the document procedures use. Documents are the rows of
// the table "documents" (Kind order|quote|inquiry|complaint|payment|package, see _schema in seed.json); states are
// the rows of "documentStates" (per ERP document type, named by a resource key); dictionaries are the rows of
// "dictionaryCategories" (per dictionary id, a name per panel language).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CustomerPanel.IndexServiceInterface;

namespace ErpDatabase
{
    public partial class ErpProcedures
    {
        #region Documents

        /// <summary>The states of a document type (the ERP's type number): Id, Name and either the Description
        /// (getDescription) or the Icon.</summary>
        public ErpResult GetStates(byte languageId, int documentTypeId, bool? getDescription)
        {
            return ErpResult.Sets(_data.Table("documentStates").Where(s => Int(Field(s, "DocumentType")) == documentTypeId).Select(s =>
            {
                var name = GetResource(languageId, (string)s["ResourceKey"]) ?? (string)s["ResourceKey"];
                return getDescription == true
                    ? Row("Id", s["Id"], "Name", name, "Description", name)
                    : Row("Id", s["Id"], "Name", name, "Icon", s["Icon"]);
            }));
        }

        /// <summary>The entries of a category dictionary (reasons for rejection, complaint requests ...): Id and the
        /// Name in the panel language (the first name when the language has none).</summary>
        public ErpResult GetDictionaryCategory(byte languageId, int dictionaryId, int? erpLanguageId)
        {
            return ErpResult.Sets(_data.Table("dictionaryCategories").Where(d => Int(d["DictionaryId"]) == dictionaryId)
                .Select(d => Row("Id", d["Id"], "Name", DictionaryName(d, languageId))));
        }

        #endregion

        #region Document helpers

        /// <summary>The ERP type numbers of the document kinds (XL, Altum).</summary>
        private static readonly Dictionary<string, int[]> DocumentTypes = new Dictionary<string, int[]>
        {
            { "order", new[] { 960, 13 } }, { "quote", new[] { 8960, 47 } }, { "inquiry", new[] { 11008, 54 } },
            { "complaint", new[] { 3584, 80 } }, { "payment", new[] { 737, 737 } }, { "package", new[] { 340, 340 } }
        };

        private static int DocumentType(string kind)
        {
            return DocumentTypes[kind][IsAltum ? 1 : 0];
        }

        /// <summary>The ERP type of a document: its own (DocumentType in XL, AltumDocumentType in Altum), else the
        /// type of its kind.</summary>
        private static int DocumentType(string kind, Dictionary<string, object> document)
        {
            var own = Field(document, IsAltum ? "AltumDocumentType" : "DocumentType");
            return own == null ? DocumentType(kind) : Int(own);
        }

        /// <summary>The documents of a kind of the customer (and company group, when given), found by the search
        /// (when it ran), in the state (-1: any) and dated within the days of the range; newest first.</summary>
        private List<Dictionary<string, object>> Documents(string kind, int customerId, int? customerGroupId, List<ResultIds> ids, bool isFiltered,
            int state, DateTime dateFrom, DateTime dateTo)
        {
            var found = new HashSet<int>((ids ?? new List<ResultIds>()).Select(i => i.ResultId));
            return CustomerDocuments(kind, customerId, customerGroupId)
                .Where(d => !isFiltered || found.Contains(Int(d["Id"])))
                .Where(d => state == -1 || Int(d["State"]) == state)
                .Where(d => Date(d["Date"]) >= dateFrom.Date && Date(d["Date"]) < dateTo.Date.AddDays(1))
                .OrderByDescending(d => Date(d["Date"])).ThenByDescending(d => Int(d["Id"])).ToList();
        }

        private IEnumerable<Dictionary<string, object>> CustomerDocuments(string kind, int customerId, int? customerGroupId)
        {
            return _data.Table("documents").Where(d => Same(d["Kind"], kind) && Int(d["CustomerId"]) == customerId
                && (!customerGroupId.HasValue || Int(d["CustomerGroupId"]) == customerGroupId.Value));
        }

        private Dictionary<string, object> CustomerDocument(string kind, int customerId, int id)
        {
            return CustomerDocuments(kind, customerId, null).FirstOrDefault(d => Int(d["Id"]) == id);
        }

        /// <summary>A page of rows with one row more than take when more follow.</summary>
        private static IEnumerable<Dictionary<string, object>> Page(IEnumerable<Dictionary<string, object>> rows, int skip, int take)
        {
            return rows.Skip(skip).Take(take == int.MaxValue ? take : take + 1);
        }

        private static List<Dictionary<string, object>> Lines(Dictionary<string, object> document)
        {
            return ((Field(document, "Lines") as IEnumerable<object>) ?? new object[0]).Cast<Dictionary<string, object>>().ToList();
        }

        private Dictionary<string, object> Article(object id)
        {
            return _data.Table("articles").FirstOrDefault(a => Int(a["Id"]) == Int(id)) ?? Row("Id", id, "Units", new List<object>());
        }

        private static Dictionary<string, object> Unit(Dictionary<string, object> article, object unitNo)
        {
            return ((Field(article, "Units") as IEnumerable<object>) ?? new object[0]).Cast<Dictionary<string, object>>()
                .FirstOrDefault(u => Int(u["No"]) == Int(unitNo)) ?? Row("No", unitNo, "Name", Field(article, "Unit"), "Numerator", 1, "Denominator", 1);
        }

        private static decimal Net(Dictionary<string, object> line)
        {
            return Math.Round(Dec(line["Quantity"]) * Dec(Field(line, "Price")), 2);
        }

        private decimal Gross(Dictionary<string, object> line)
        {
            return Math.Round(Net(line) * (100 + Dec(Article(line["ArticleId"])["Vat"])) / 100, 2);
        }

        /// <summary>The name of the document's state in the panel language.</summary>
        private string StateName(string kind, object state, byte languageId)
        {
            var key = _data.Table("documentStates").Where(s => Int(Field(s, "DocumentType")) == DocumentType(kind) && Int(s["Id"]) == Int(state))
                .Select(s => (string)s["ResourceKey"]).FirstOrDefault();
            return key == null ? null : GetResource(languageId, key) ?? key;
        }

        /// <summary>The common columns of a document in a list.</summary>
        private Dictionary<string, object> DocumentRow(string kind, Dictionary<string, object> document, byte languageId)
        {
            var lines = Lines(document);
            return Row("Id", document["Id"], "Number", document["Number"], "Date", Date(document["Date"]), "Type", DocumentType(kind, document),
                "StateId", document["State"], "State", StateName(kind, document["State"], languageId),
                "NetValue", lines.Sum(Net), "GrossValue", lines.Sum(Gross), "Currency", Field(document, "Currency") ?? "PLN");
        }

        /// <summary>A document line with its article, unit and values, as the details and the lists of articles
        /// show it.</summary>
        private Dictionary<string, object> LineRow(Dictionary<string, object> document, Dictionary<string, object> line)
        {
            var article = Article(line["ArticleId"]);
            var unit = Unit(article, line["UnitNo"]);
            return Row("Id", line["ArticleId"], "DocumentId", document["Id"], "No", line["No"], "Code", article["Code"], "Name", article["Name"],
                "Quantity", Dec(line["Quantity"]), "Unit", unit["Name"], "AuxiliaryUnit", unit["Name"], "BasicUnit", Field(article, "Unit"),
                "UnitConversion", Dec(unit["Numerator"]) / Dec(unit["Denominator"]) + " " + Field(article, "Unit"), "UnitNo", line["UnitNo"],
                "Price", Dec(Field(line, "Price")), "Precision", 2, "UnitPrecision", 0, "IsUnitTotal", true, "Vat", Field(article, "Vat"),
                "NetValue", Net(line), "GrossValue", Gross(line), "Currency", Field(document, "Currency") ?? "PLN");
        }

        /// <summary>The document's attributes (Name, Value) in the panel language.</summary>
        private static IEnumerable<Dictionary<string, object>> Attributes(Dictionary<string, object> document)
        {
            return ((Field(document, "Attributes") as IEnumerable<object>) ?? new object[0]).Cast<Dictionary<string, object>>()
                .Select(a => Row("Name", a["Name"], "Value", Field(a, "Value")));
        }

        /// <summary>The values per VAT rate of the document's lines.</summary>
        private IEnumerable<Dictionary<string, object>> TaxValues(Dictionary<string, object> document)
        {
            return Lines(document).GroupBy(l => Dec(Article(l["ArticleId"])["Vat"])).Select(g => Row("Vat", g.Key,
                "NetValue", g.Sum(Net), "VatValue", g.Sum(Gross) - g.Sum(Net), "GrossValue", g.Sum(Gross)));
        }

        private static string DictionaryName(Dictionary<string, object> entry, int languageId)
        {
            var names = (Dictionary<string, object>)entry["Names"];
            object name;
            return names.TryGetValue(languageId.ToString(CultureInfo.InvariantCulture), out name) ? (string)name : (string)names.Values.FirstOrDefault();
        }

        /// <summary>A column that rows of some kinds do not hold: null there.</summary>
        private static object Field(Dictionary<string, object> row, string column)
        {
            object value;
            return row != null && row.TryGetValue(column, out value) ? value : null;
        }

        private static DateTime Date(object value)
        {
            return value is DateTime ? (DateTime)value : DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        private static decimal Dec(object value)
        {
            return value == null ? 0m : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
