/*
 * Holds separate price and delivery permission flags.
 */
namespace CustomerPanel.Data.Infrastructure.EmailPermissions.Abstract
{
    public interface IPriceAndDeliveryPermissions
    {
        bool PricePermission { get; }
        bool DeliveryPermission { get; }
    }
}
