using CustomerPanel.Common.Extensions;
using Comarch.B2.Core.Types;
using CustomerPanel.Data.Repositories.Base;
using Insight.Database;
using CustomerPanel.Data.Helpers;
using Comarch.B2.Core.Interfaces;
using CustomerPanel.Models.Items;
using CustomerPanel.Data.Models;
using CustomerPanel.Models.Filters;
using CustomerPanel.Common.Helpers;
using Comarch.B2.Sales.Interfaces;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class ItemsRepositoryAltum : ItemsRepositoryBase
    {
    }
}
