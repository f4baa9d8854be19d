/*
 * Adds nothing to DiscountRepositoryBase; all behavior is inherited unchanged.
 */
using CustomerPanel.Data.Repositories.Base;

namespace CustomerPanel.Data.Repositories.XL
{
	public class DiscountRepositoryXL : DiscountRepositoryBase
	{
	}
}
