/*
 * Inherits all behaviour from DiscountRepositoryBase without adding or overriding members.
 */
using CustomerPanel.Data.Repositories.Base;

namespace CustomerPanel.Data.Repositories.Altum
{
    public class DiscountRepositoryAltum : DiscountRepositoryBase
    {
    }
}
