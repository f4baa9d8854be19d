/*
 * Holds a conversion result: whether a specific code was found, and that code.
 */
namespace CustomerPanel.Data.Infrastructure.Documents.Response.Abstract
{
    public interface IConvertCommonEnumToSpecificResponse
    {
        bool EnumFound { get; }
        int Value { get; }
    }
}
