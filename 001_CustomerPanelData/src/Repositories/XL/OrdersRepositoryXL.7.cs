using CustomerPanel.Data.Repositories.Base;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class OrdersRepositoryXL : OrdersRepositoryBase
    {
    }
}
