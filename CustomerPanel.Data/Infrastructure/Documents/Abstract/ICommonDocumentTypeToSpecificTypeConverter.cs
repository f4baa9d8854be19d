/*
 * Maps a common DocumentTypeId to a system-specific integer, with EnumFound telling whether a
 * mapping existed before Value is read.
 */
namespace CustomerPanel.Data.Infrastructure.Documents.Abstract
{
    using CustomerPanel.Data.Infrastructure.Documents.Const.Common;
    using CustomerPanel.Data.Infrastructure.Documents.Response.Abstract;

    public interface ICommonDocumentTypeToSpecificTypeConverter
    {
        IConvertCommonEnumToSpecificResponse ConvertCommonDocumentTypeToSpecificType(DocumentTypeId documentTypeId);
    }
}
