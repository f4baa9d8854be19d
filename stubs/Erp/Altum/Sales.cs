// Stand-in for the ERP Altum API (namespaces Comarch.B2.Sales.Interfaces*): the trade documents and the document
// services the panel gets from Locator.GetService<T>().
using System;
using System.Collections.Generic;
using Comarch.B2.Common.Reporting;
using Comarch.B2.Core.Interfaces.Addresses;
using Comarch.B2.Core.Interfaces.Dictionaries;
using Comarch.B2.Core.Interfaces.Numerator.NumeratorHolder;
using Comarch.B2.Sales.Interfaces.Documents;
using Comarch.B2.Sales.Interfaces.Entities;

namespace Comarch.B2.Sales.Interfaces
{
    /// <summary>
    /// What every document service offers: loading one document by its id.
    /// </summary>
    public interface IDocumentService<TDocument> where TDocument : IPrintableEntity
    {
        TDocument GetDetails(int documentId);
    }
}

namespace Comarch.B2.Sales.Interfaces.Entities
{
    /// <summary>
    /// A trade document (invoice, receipt, release, order, quotation, complaint or a correction of one).
    /// </summary>
    public class TradeDocument : IPrintableEntity
    {
        public int Id { get; set; }
        public int DocumentTypeId { get; set; }
        public string Number { get; set; }
    }
}

namespace Comarch.B2.Sales.Interfaces.Documents
{
    [Flags]
    public enum DocumentState
    {
        None = 0,
        New = 1,
        Buffer = 2,
        Confirmed = 4
    }

    /// <summary>
    /// A request for sales (an inquiry).
    /// </summary>
    public class RequestForSales : IPrintableEntity
    {
        public int Id { get; set; }
        public int DocumentTypeId { get; set; }
        public DocumentState DocumentState { get; set; }
        public Numerator Numerator { get; set; }
        public DateTime DocumentDate { get; set; }
        public int CompanyUnitId { get; set; }
        public Customer PurchaserFullData { get; set; }
        public Customer RecipientFullData { get; set; }
        public int PuchaserId { get; set; }
        public int PurchaserDataId { get; set; }
        public int RecipientId { get; set; }
        public int RecipientDataId { get; set; }
        public DocumentAddress SelectedRecipientDocumentAddress { get; set; }
        public DocumentAddress SelectedPurchaserDocumentAddress { get; set; }
        public string Description { get; set; }
        public string ForeignNumber { get; set; }
        public List<RequestForSalesElement> Elements { get; set; } = new List<RequestForSalesElement>();
    }

    /// <summary>
    /// One line of a request for sales.
    /// </summary>
    public class RequestForSalesElement
    {
        public int ArticleId { get; set; }
        public int PriceTypeId { get; set; }
        public int UnitId { get; set; }
        public decimal Quantity { get; set; }
        public int BundleId { get; set; }
        public decimal BundleQuantity { get; set; }
        public string BundleCode { get; set; }
        public decimal Price { get; set; }
    }
}

namespace Comarch.B2.Sales.Interfaces.Presentation
{
    public interface IRequestsForSalesService : IDocumentService<RequestForSales>
    {
        int DocuemntTypeId { get; }

        RequestForSales CreateEmptyDocument();

        RequestForSalesElement CreateEmptyElement(RequestForSales document, int articleId, int priceTypeId);

        void ChangeElementUnit(RequestForSales document, RequestForSalesElement element, int unitId);

        void ChangeElementQuantity(RequestForSales document, RequestForSalesElement element, decimal quantity);

        void UpdateElement(RequestForSales document, RequestForSalesElement element);

        void SaveToBuffer(RequestForSales document);

        void DeleteNewDocument(RequestForSales document);

        void DeleteDocument(int documentId);
    }

    public interface ISalesOrderService : IDocumentService<TradeDocument>
    {
        void AcceptDocument(int documentId);

        void DeleteDocument(int documentId);
    }

    public interface ISalesInvoiceService : IDocumentService<TradeDocument> { }
    public interface ISalesInvoiceValueCorrectionService : IDocumentService<TradeDocument> { }
    public interface ISalesInvoiceQuantityCorrectionService : IDocumentService<TradeDocument> { }
    public interface IPurchaseInvoiceService : IDocumentService<TradeDocument> { }
    public interface IPurchaseInvoiceValueCorrectionService : IDocumentService<TradeDocument> { }
    public interface IPurchaseInvoiceQuantityCorrectionService : IDocumentService<TradeDocument> { }
    public interface IReceiptService : IDocumentService<TradeDocument> { }
    public interface IReceiptValueCorrectionService : IDocumentService<TradeDocument> { }
    public interface IReceiptQuantityCorrectionService : IDocumentService<TradeDocument> { }
    public interface IExternalReleaseService : IDocumentService<TradeDocument> { }
    public interface IExternalReleaseValueCorrectionService : IDocumentService<TradeDocument> { }
    public interface IExternalReleaseQuantityCorrectionService : IDocumentService<TradeDocument> { }
    public interface ISalesQuotationsService : IDocumentService<TradeDocument> { }
    public interface ISalesComplaintsService : IDocumentService<TradeDocument> { }
}

namespace Comarch.B2.Sales.Interfaces.Period.Exception
{
    /// <summary>
    /// Thrown when a document falls in a trading period while an earlier period is still open.
    /// </summary>
    public class B2EarlierOpenTradingPeriodException : System.Exception
    {
        public B2EarlierOpenTradingPeriodException(string message) : base(message)
        {
        }
    }
}
