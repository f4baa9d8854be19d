// Stand-in for the ERP Altum API (namespace Comarch.B2.Sales.Interfaces.Presentation): the service of requests for
// sales (inquiries), with their numbering and attributes, over the ERP data of ErpTables. A saved request is a row of
// "documents" of Kind "inquiry" (state 1, new), numbered <series>/<n>/<year> in the series of its document type.
using System;
using System.Collections.Generic;
using System.Linq;
using Comarch.B2.Common;
using Comarch.B2.Core;
using Comarch.B2.Core.Interfaces.Attributes;
using Comarch.B2.Core.Interfaces.Numerator.NumeratorHolder;
using Comarch.B2.Core.Interfaces.Presentation;
using Comarch.B2.Sales.Interfaces.Documents;

namespace Comarch.B2.Sales.Interfaces.Presentation
{
    /// <summary>
    /// Keeps requests for sales (inquiries) as rows of the shared ERP tables and takes
    /// ErpTables.SyncRoot around each read or write of them. CreateEmptyDocument numbers a new
    /// document at once: GetDefaultNumeratorId gives the first series row whose DocumentType is 54,
    /// and ReGenerateNumerator counts the inquiries already dated in the document's year, so with
    /// two such rows saved the text is the series code, then 3, then the year. Lines are added by
    /// CreateEmptyElement, given a unit and quantity, and priced by UpdateElement from the
    /// article's prices and units. SaveToBuffer writes the whole document as one new "documents"
    /// row with the next free Id and State 1. GetDetails, DeleteDocument and the attribute methods
    /// find that row again by Kind "inquiry" and Id, and DeleteDocument removes it only while its
    /// State is still 1.
    /// </summary>
    public class RequestsForSalesService : IRequestsForSalesService, INumeratorService, IAttributesService
    {
        private const int RequestForSalesType = 54;

        public int DocuemntTypeId
        {
            get { return RequestForSalesType; }
        }

        public RequestForSales CreateEmptyDocument()
        {
            var document = new RequestForSales { DocumentTypeId = RequestForSalesType, DocumentState = DocumentState.New, DocumentDate = DateTime.Now };
            ReGenerateNumerator(document, GetDefaultNumeratorId(RequestForSalesType, 0));
            return document;
        }

        /// <summary>A new line of the article (one of its base unit) on the document.</summary>
        public RequestForSalesElement CreateEmptyElement(RequestForSales document, int articleId, int priceTypeId)
        {
            Article(articleId);
            var element = new RequestForSalesElement { ArticleId = articleId, PriceTypeId = priceTypeId, Quantity = 1 };
            document.Elements.Add(element);
            return element;
        }

        public void ChangeElementUnit(RequestForSales document, RequestForSalesElement element, int unitId)
        {
            if (Unit(Article(element.ArticleId), unitId) == null)
                throw new B2NotFoundException("unit " + unitId);
            element.UnitId = unitId;
        }

        public void ChangeElementQuantity(RequestForSales document, RequestForSalesElement element, decimal quantity)
        {
            if (quantity <= 0)
                throw new ArgumentOutOfRangeException("quantity");
            element.Quantity = quantity;
        }

        /// <summary>Prices the line: the article's price of the unit, else its base price times the unit's size.</summary>
        public void UpdateElement(RequestForSales document, RequestForSalesElement element)
        {
            var article = Article(element.ArticleId);
            var prices = ((IEnumerable<object>)article["Prices"]).Cast<Dictionary<string, object>>().ToList();
            var unitPrice = prices.FirstOrDefault(p => ErpTables.Int(p["UnitNo"]) == element.UnitId);
            var unit = Unit(article, element.UnitId);
            element.Price = unitPrice != null ? Convert.ToDecimal(unitPrice["Net"])
                : prices.Where(p => ErpTables.Int(p["UnitNo"]) == 0).Select(p => Convert.ToDecimal(p["Net"])).FirstOrDefault()
                    * Convert.ToDecimal(unit["Numerator"]) / Convert.ToDecimal(unit["Denominator"]);
        }

        /// <summary>Saves a new document with lines as a new inquiry of its purchaser.</summary>
        public void SaveToBuffer(RequestForSales document)
        {
            if (document.Elements.Count == 0)
                throw new InvalidOperationException("The document has no elements.");
            lock (ErpTables.SyncRoot)
            {
                var documents = ErpTables.Table("documents");
                document.Id = documents.Select(d => ErpTables.Int(d["Id"])).DefaultIfEmpty(0).Max() + 1;
                var groupId = ErpTables.Table("companies").Where(c => ErpTables.Int(c["COMPANYUNITID"]) == document.CompanyUnitId).Select(c => c["GROUPID"]).FirstOrDefault();
                documents.Add(Row("Id", document.Id, "Kind", "inquiry", "Number", document.Numerator.Text, "CustomerId", document.PuchaserId, "ContactId", null,
                    "CustomerGroupId", groupId, "State", 1, "Date", document.DocumentDate, "Description", document.Description, "SourceNumber", document.ForeignNumber,
                    "Lines", document.Elements.Select((e, i) => (object)Row("No", i + 1, "ArticleId", e.ArticleId, "UnitNo", e.UnitId, "Quantity", e.Quantity, "Price", e.Price)).ToList()));
            }
            document.DocumentState = DocumentState.Buffer;
        }

        public void DeleteNewDocument(RequestForSales document)
        {
            document.Elements.Clear();
            document.DocumentState = DocumentState.None;
        }

        /// <summary>Deletes an inquiry that is still new; B2NotFoundException when there is none such.</summary>
        public void DeleteDocument(int documentId)
        {
            lock (ErpTables.SyncRoot)
                if (ErpTables.Table("documents").RemoveAll(d => IsInquiry(d, documentId) && ErpTables.Int(d["State"]) == 1) == 0)
                    throw new B2NotFoundException("request for sales " + documentId);
        }

        public RequestForSales GetDetails(int documentId)
        {
            lock (ErpTables.SyncRoot)
            {
                var row = ErpTables.Table("documents").FirstOrDefault(d => IsInquiry(d, documentId));
                if (row == null)
                    throw new B2NotFoundException("request for sales " + documentId);
                return new RequestForSales
                {
                    Id = documentId, DocumentTypeId = RequestForSalesType, DocumentState = DocumentState.Buffer, PuchaserId = ErpTables.Int(row["CustomerId"]),
                    Numerator = new Numerator { Text = (string)row["Number"] }, Description = Field(row, "Description") as string, ForeignNumber = Field(row, "SourceNumber") as string,
                    Elements = ((IEnumerable<object>)row["Lines"]).Cast<Dictionary<string, object>>().Select(l => new RequestForSalesElement
                    {
                        ArticleId = ErpTables.Int(l["ArticleId"]), UnitId = ErpTables.Int(l["UnitNo"]), Quantity = Convert.ToDecimal(l["Quantity"]), Price = Convert.ToDecimal(l["Price"])
                    }).ToList()
                };
            }
        }

        /// <summary>The numerator of the document type: the id of its first series.</summary>
        public int GetDefaultNumeratorId(int documentTypeId, int companyUnitId)
        {
            lock (ErpTables.SyncRoot)
            {
                var series = ErpTables.Table("series").FirstOrDefault(s => ErpTables.Int(s["DocumentType"]) == documentTypeId);
                if (series == null)
                    throw new B2NotFoundException("numerator of document type " + documentTypeId);
                return ErpTables.Int(series["Id"]);
            }
        }

        /// <summary>Numbers the document in the series: the next number of the year among the inquiries.</summary>
        public void ReGenerateNumerator(RequestForSales document, int numeratorId)
        {
            lock (ErpTables.SyncRoot)
            {
                var series = ErpTables.Table("series").First(s => ErpTables.Int(s["Id"]) == numeratorId);
                var year = document.DocumentDate.Year;
                var count = ErpTables.Table("documents").Count(d => (string)d["Kind"] == "inquiry" && Convert.ToDateTime(d["Date"]).Year == year);
                document.Numerator = new Numerator { NumeratorId = numeratorId, Text = series["Code"] + "/" + (count + 1) + "/" + year };
            }
        }

        /// <summary>The attributes saved on an inquiry, or null when it has none.</summary>
        public AttributeData GetAttributeData(int objectId, short objectTypeId)
        {
            lock (ErpTables.SyncRoot)
            {
                var rows = ErpTables.Table("documents").Where(d => IsInquiry(d, objectId)).Select(d => Field(d, "Attributes") as IEnumerable<object>).FirstOrDefault();
                if (rows == null)
                    return null;
                return new AttributeData
                {
                    AttributeObjectId = objectId, AttributeObjectTypeId = objectTypeId,
                    AttributeRowList = rows.Cast<Dictionary<string, object>>().Select(a => new AttributeRow
                    {
                        AttributeClassId = ErpTables.Int(Field(a, "ClassId")), Value = (string)a["Value"], ValueName = (string)a["Value"], ObjectTypeId = objectTypeId
                    }).ToList()
                };
            }
        }

        /// <summary>Stores the attributes of the inquiry (Name and Value as the documents show them).</summary>
        public void SaveAttributeValue(AttributeData attributeData)
        {
            lock (ErpTables.SyncRoot)
            {
                var document = ErpTables.Table("documents").FirstOrDefault(d => IsInquiry(d, attributeData.AttributeObjectId));
                if (document == null)
                    throw new B2NotFoundException("request for sales " + attributeData.AttributeObjectId);
                document["Attributes"] = attributeData.AttributeRowList.Select(a => (object)Row("ClassId", a.AttributeClassId, "Name", a.AttributeClassId.ToString(), "Value", a.ValueName)).ToList();
            }
        }

        private static bool IsInquiry(Dictionary<string, object> document, int id)
        {
            return (string)document["Kind"] == "inquiry" && ErpTables.Int(document["Id"]) == id;
        }

        private static Dictionary<string, object> Article(int articleId)
        {
            lock (ErpTables.SyncRoot)
            {
                var article = ErpTables.Table("articles").FirstOrDefault(a => ErpTables.Int(a["Id"]) == articleId);
                if (article == null)
                    throw new B2NotFoundException("article " + articleId);
                return article;
            }
        }

        private static Dictionary<string, object> Unit(Dictionary<string, object> article, int unitNo)
        {
            return ((IEnumerable<object>)article["Units"]).Cast<Dictionary<string, object>>().FirstOrDefault(u => ErpTables.Int(u["No"]) == unitNo);
        }

        private static object Field(Dictionary<string, object> row, string column)
        {
            object value;
            return row.TryGetValue(column, out value) ? value : null;
        }

        private static Dictionary<string, object> Row(params object[] namesAndValues)
        {
            var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < namesAndValues.Length; i += 2)
                row[(string)namesAndValues[i]] = namesAndValues[i + 1];
            return row;
        }
    }
}
