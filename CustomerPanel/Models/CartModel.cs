/*
 * Plain data classes for cart and document requests: attribute values, complaint details, unit
 * lookups by id, page and state parameters, and changes to a cart's header or to one of its lines.
 * They hold no logic. Values that are not sent keep their defaults, which is null for the nullable
 * ones and zero for numbers.
 */
using System.Collections.Generic;

namespace CustomerPanel.Models
{
    public class AttributeData
    {
        public int HeaderId { get; set; }

        public byte Type { get; set; }

        public int ItemId { get; set; }

        public int AttributeClassId { get; set; }

        public string Value { get; set; }

        public byte DocumentId { get; set; }

        public int ApplicationId { get; set; }
    }

    public class ComplaintParameters
    {
        public string SourceNumber { get; set; }

        public string Description { get; set; }

        public int? SourceDocumentTypeId { get; set; }

        public int? SourceDocumentId { get; set; }

        /// <summary>
        /// SourceDocumentNo is a short, so it holds at most 32767.
        /// </summary>
        public short? SourceDocumentNo { get; set; }

        public decimal Quantity { get; set; }

        public string Reason { get; set; }

        public int Request { get; set; }

        public string AdditionalInformation { get; set; }

        public int ArticleId { get; set; }
    }

    public class GetUnitsModel
    {
        public IList<int> Ids { get; set; }
    }

    public class PageParameters
    {
        /// <summary>
        /// CartId is a byte here and in the update classes, which limits cart ids to 0 through 255.
        /// </summary>
        public byte CartId { get; set; }

        public byte PageId { get; set; }

        public int DocumentId { get; set; }

        public int? DocumentTypeId { get; set; }

        public string SourceNumber { get; set; }

        public short StateId { get; set; }

        public short? ReasonForRejectionId { get; set; }
    }

    public class UpdateCartHeaderData
    {
        public byte CartId { get; set; }

        public byte ChangedField { get; set; }

        public int AddressId { get; set; }

        public byte? CompletionEntirely { get; set; }

        /// <summary>
        /// ReceiptDate and PaymentDate are kept as text, so nothing in this class checks their
        /// format.
        /// </summary>
        public string ReceiptDate { get; set; }

        public string Description { get; set; }

        public string DescriptionSI { get; set; }

        public string DeliveryMethod { get; set; }

        public string SourceNumber { get; set; }

        public string SourceNumberSI { get; set; }

        public byte? PaymentFormId { get; set; }

        public string PaymentDate { get; set; }

        public int? WarehouseId { get; set; }

        public int Skip { get; set; }

        public int Take { get; set; }
    }

    /// <summary>
    /// Identifies a line by ItemId within CartId and carries its new quantity, default unit number,
    /// features and description.
    /// </summary>
    public class UpdateCartItemData
    {
        public int ItemId { get; set; }

        public byte CartId { get; set; }

        public short DefaultUnitNo { get; set; }

        public decimal Quantity { get; set; }

        public string Features { get; set; }

        public string Description { get; set; }
    }
}
