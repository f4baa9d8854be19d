using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Help;
using CustomerPanel.Data.Models.Db;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using CustomerPanel.Security;
using CustomerPanel.Data.Models;
using Insight.Database;
using CustomerPanel.Data.Services;
using CustomerPanel.Resources;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class CartRepositoryAltum : CartRepositoryBase
    {
	}
}
