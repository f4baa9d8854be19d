/*
 * Maps a common DocumentTypeId to the matching Altum document type and returns that type's int
 * value inside a response. The response's EnumFound flag tells whether a mapping exists. The
 * lookup table is static, so every instance shares it, and nothing here changes it after
 * initialisation.
 */
using System.Collections.Generic;
using CustomerPanel.Data.Infrastructure.Documents.Abstract;
using CustomerPanel.Data.Infrastructure.Documents.Const.Altum;
using CustomerPanel.Data.Infrastructure.Documents.Const.Common;
using CustomerPanel.Data.Infrastructure.Documents.Response.Abstract;
using CustomerPanel.Data.Infrastructure.Documents.Response.Concrete;

namespace CustomerPanel.Data.Infrastructure.Documents.Concrete
{
    public class AltumConvertCommonDocumentTypeToSpecificTypeConverter : ICommonDocumentTypeToSpecificTypeConverter
    {
        /// <summary>
        /// Only Inquiry, Order, Payment and Quote are mapped. Any other DocumentTypeId, such as
        /// Complaint or Delivery, yields a not-found response.
        /// </summary>
        private static readonly IDictionary<DocumentTypeId, AltumDocumentType> _dictionary
           = new Dictionary<DocumentTypeId, AltumDocumentType>
           {
                { DocumentTypeId.Inquiry, AltumDocumentType.Inquiry },
                { DocumentTypeId.Order, AltumDocumentType.Order },
                { DocumentTypeId.Payment, AltumDocumentType.Payment },
                { DocumentTypeId.Quote, AltumDocumentType.Quote }
           };

        public IConvertCommonEnumToSpecificResponse ConvertCommonDocumentTypeToSpecificType(DocumentTypeId documentTypeId)
        {
            if (_dictionary.ContainsKey(documentTypeId))
            {
                // The enum is cast to int so the same response type can carry either Altum or XL
                // values. Reading Value on the not-found response below throws instead.
                return new ConvertCommonEnumToSpecificResponse((int)_dictionary[documentTypeId]);
            }

            return new ConvertCommonEnumToSpecificResponse();
        }
    }
}
