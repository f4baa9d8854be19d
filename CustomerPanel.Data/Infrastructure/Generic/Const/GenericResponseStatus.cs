/*
 * Lists shared status codes; Success comes first and is therefore 0, the default value.
 */
namespace CustomerPanel.Data.Infrastructure.Generic.Const
{
    public enum GenericResponseStatus
    {
        Success,
        Error,
        PermissionDenied,
        OrderParametersError,
        ExceededStockLevelError
    }
}
