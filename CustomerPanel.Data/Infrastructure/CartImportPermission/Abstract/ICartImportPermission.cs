/*
 * Wraps the single yes-or-no value of a cart import permission check.
 */
namespace CustomerPanel.Data.Infrastructure.CartImportPermission.Abstract
{
    public interface ICartImportPermission
    {
        bool Value { get; }
    }
}
