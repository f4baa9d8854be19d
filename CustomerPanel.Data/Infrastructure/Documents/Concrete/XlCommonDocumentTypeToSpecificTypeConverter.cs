/*
 * Maps a common DocumentTypeId to the matching XL document type and returns that type's int value
 * in a response. When no mapping exists it returns a not-found response. The contract matches the
 * Altum converter, but this table covers six types.
 */
using System.Collections.Generic;
using CustomerPanel.Data.Infrastructure.Documents.Abstract;
using CustomerPanel.Data.Infrastructure.Documents.Const.Common;
using CustomerPanel.Data.Infrastructure.Documents.Const.XL;
using CustomerPanel.Data.Infrastructure.Documents.Response.Abstract;
using CustomerPanel.Data.Infrastructure.Documents.Response.Concrete;

namespace CustomerPanel.Data.Infrastructure.Documents.Concrete
{
    public class XlCommonDocumentTypeToSpecificTypeConverter : ICommonDocumentTypeToSpecificTypeConverter
    {
        /// <summary>
        /// Besides the four types the Altum converter maps, this table also covers Complaint and
        /// Delivery. It is static and is only read after initialisation.
        /// </summary>
        private static readonly IDictionary<DocumentTypeId, XlDocumentType> _dictionary
            = new Dictionary<DocumentTypeId, XlDocumentType>
            {
                {DocumentTypeId.Complaint, XlDocumentType.Complaint},
                {DocumentTypeId.Inquiry, XlDocumentType.Inquiry},
                {DocumentTypeId.Delivery, XlDocumentType.Delivery},
                {DocumentTypeId.Order, XlDocumentType.Order},
                {DocumentTypeId.Payment, XlDocumentType.Payment},
                {DocumentTypeId.Quote, XlDocumentType.Quote}
            };

        public IConvertCommonEnumToSpecificResponse ConvertCommonDocumentTypeToSpecificType(DocumentTypeId documentTypeId)
        {
            // Checking ContainsKey first keeps the indexer below from throwing
            // KeyNotFoundException for unmapped types.
            if (!_dictionary.ContainsKey(documentTypeId))
            {
                return new ConvertCommonEnumToSpecificResponse();
            }

            return new ConvertCommonEnumToSpecificResponse((int)_dictionary[documentTypeId]);
        }
    }
}
