/*
 * Carries two independent flags, price permission and delivery permission, set once in the
 * constructor. The private setters are not written anywhere else in this class.
 */
using CustomerPanel.Data.Infrastructure.EmailPermissions.Abstract;

namespace CustomerPanel.Data.Infrastructure.EmailPermissions.Concrete
{
	internal class PriceAndDeliveryPermissions : IPriceAndDeliveryPermissions
	{
		public PriceAndDeliveryPermissions(bool pricePermission, bool deliveryPermission)
		{
			PricePermission = pricePermission;
			DeliveryPermission = deliveryPermission;
		}

		public bool PricePermission { get; private set; }
		public bool DeliveryPermission { get; private set; }
	}
}
