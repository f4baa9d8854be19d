/*
 * Value-style key for the configuration cache. Two keys are equal only when both the customer id
 * and the nullable group id match, and the hash combines both.
 */
namespace CustomerPanel.Data.Infrastructure.Configuration.Concrete
{
	public class CustomerIdentifier
	{
		public CustomerIdentifier(int customerId, int? customerGroupId = null)
		{
			CustomerId = customerId;
			CustomerGroupId = customerGroupId;
		}

		public int CustomerId { get; }

		public int? CustomerGroupId { get; }

		public override bool Equals(object obj)
		{
			var other = obj as CustomerIdentifier;
			if (other != null)
			{
				// Nullable comparison treats two null group ids as equal, so CustomerIdentifier(5)
				// equals another CustomerIdentifier(5) but differs from CustomerIdentifier(5, 3).
				return CustomerId == other.CustomerId 
				       && CustomerGroupId == other.CustomerGroupId;
			}
			return false;
		}

		public override int GetHashCode()
		{
			// The multiply-and-add steps wrap on overflow in the default unchecked context instead
			// of throwing.
			var hashCode = -281288023;
			hashCode = hashCode * -1521134295 + CustomerId.GetHashCode();
			hashCode = hashCode * -1521134295 + CustomerGroupId.GetHashCode();
			return hashCode;
		}
	}
}
