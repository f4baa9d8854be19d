using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Article.DescriptionAndImage.Request;
using CustomerPanel.Data.Infrastructure.Article.GettingPriceAndStockLevel.Concrete;
using CustomerPanel.Data.Infrastructure.Article.GettingPriceAndStockLevel.Request;
using CustomerPanel.Data.Infrastructure.Items;
using CustomerPanel.Data.Infrastructure.Items.Concrete;
using CustomerPanel.Data.Infrastructure.Items.Request;
using CustomerPanel.Data.Infrastructure.Items.Response;
using CustomerPanel.Data.Models;
using CustomerPanel.Data.Repositories.Base;
using Insight.Database;
using System.Security.Cryptography;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class ItemsRepositoryXL : ItemsRepositoryBase
    {
    }
}
