/*
 * Wraps the single yes-or-no value of a discount permission.
 */
namespace CustomerPanel.Data.Infrastructure.DiscountPermission.Abstract
{
    public interface IDiscountPermission
    {
        bool Value { get; }
    }
}
