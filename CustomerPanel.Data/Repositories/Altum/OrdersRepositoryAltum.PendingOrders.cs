/*
 * Confirms, removes and lists a customer's pending sales orders. Confirming and removing share a
 * busy flag that is tested and set under the ordersToAdd lock, so a call that arrives while
 * another is running is turned away. When a call gets the flag, it runs the synchronous
 * sales-order service call on a background task inside a PermissionScope for the customer's
 * company unit, then clears the flag. Listing first narrows orders and products by full-text
 * search, then queries one page of rows and reports whether a next page exists.
 */
using Comarch.B2.Sales.Interfaces.Presentation;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using CustomerPanel.IndexServiceInterface;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Comarch.B2.Core.Interfaces.Security;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class OrdersRepositoryAltum : OrdersRepositoryBase
    {
        public override async Task<object> ConfirmOrder(byte languageId, int customerId, int contactId, int orderId)
        {
            var tin = await Manager.Connection.GetCompanyTin(IdentityService.GetIdentity().CustomerGroupId);
            // Hyphens and surrounding spaces are removed before the access check, so " 123-456 "
            // is checked as "123456". Demo mode or a lack of full access blocks the confirmation.
            if (LicenseHelper.Demo || !AltumApi.IsFullAccess(tin.Trim().Replace("-", "")))
            {
                // The localized DemoMode resource text is logged and is also returned to the
                // caller as the error message.
                var message = await Manager.Connection.ExecuteScalarSqlAsync<string>(@"select CustomerPanel.GetResource(@LanguageId, 'DemoMode')", new { LanguageId = languageId });

                Logger.Log(message, true);

                return new { ErrorMessage = new ErrorMessage(message, true) };
            }

            var companyUnitId = await Manager.Connection.GetCompanyUnitId(IdentityService.GetIdentity().CustomerGroupId);

            // The API is initialized lazily on the first confirmation, using the customer's
            // company unit.
            if (!AltumApi.IsInitialized)
            {
                AltumApi.InitializeAltumApi(companyUnitId, null);
            }

            // The flag is tested and set under the lock of the order queue, whose timer shares it.
            lock (ordersToAdd)
            {
                if (_isBusy)
                {
                    Logger.Log("Api is busy", true);

                    return new { ErrorMessage = new ErrorMessage("Api is busy", false) };
                }

                // Setting the flag inside the same lock as the test keeps two callers from both
                // seeing it clear.
                _isBusy = true;
            }

            dynamic result;
            try
            {
                var companyUnit = await Manager.Connection.GetCompanyUnitId(IdentityService.GetIdentity().CustomerGroupId);

                using (new PermissionScope(companyUnit))
                {
                    // The scope is disposed only after the awaited service call has finished, so
                    // the whole call runs under the company unit's permissions.
                    result = await Task.Run(() => Confirm(orderId));
                }
            }
            catch (Exception ex)
            {
                // The flag must be cleared on every exit path. If it stayed set, every later
                // confirm or remove would answer "Api is busy".
                _isBusy = false;

                Logger.Log(ex, true);

                return new { ErrorMessage = new ErrorMessage(ex.Message, false) };
            }

            _isBusy = false;

            var isWarning = false;

            // The credit-limit warning is looked up only after a successful confirmation. A
            // refused confirmation always reports IsWarning false.
            if (result.IsConfirmed)
            {
                dynamic creditLimitWarning = await Manager.Connection.CheckCreditLimitWarning(customerId, IdentityService.GetIdentity().CustomerGroupId);

                isWarning = creditLimitWarning.IsWarning;
            }

            // On success the message is an empty string. On a refusal it is the exception text
            // that Confirm caught.
            return new
            {
                IsConfirmed = result.IsConfirmed,
                ErrorMessage = result.Message,
                IsWarning = isWarning
            };
        }

        public override async Task<bool> RemoveOrder(int customerId, int orderId)
        {
            lock (ordersToAdd)
            {
                if (_isBusy)
                {
                    Logger.Log("Api is busy", true);

                    return false;
                }

                _isBusy = true;
            }

            bool isRemoved;

            try
            {
                var companyUnit = await Manager.Connection.GetCompanyUnitId(IdentityService.GetIdentity().CustomerGroupId);

                using (new PermissionScope(companyUnit))
                {
                    isRemoved = await Task.Run(() => Remove(orderId));
                }
            }
            catch (Exception ex)
            {
                // As in ConfirmOrder: a refused removal frees the API again and answers false.
                Logger.Log(ex, true);
                isRemoved = false;
            }

            // This line runs after both the success path and the caught failure, so the flag is
            // freed either way.
            _isBusy = false;

            return isRemoved;
        }

        public override async Task<object> GetPendingList(byte languageId, int customerId, int contactId, string searchText,
            DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter,
            bool controlDate = true)
        {
            var orderIds = new List<ResultIds>();
            var productIds = new List<ResultIds>();

            // With blank search text, both id lists stay empty and are passed on unchanged.
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                int orderTotal;
                bool ordersFiltered;
                orderIds = FilterHelper.SearchLucene(searchText, Category.Orders, out orderTotal, out ordersFiltered);

                int productTotal;
                bool productsFiltered;
                productIds = FilterHelper.SearchLucene(searchText, Category.Products, orderTotal, out productTotal,
                    out productsFiltered);

                // When both searches applied a filter and matched nothing, the empty result is
                // returned without querying the database.
                if (ordersFiltered && orderIds.Count == 0 && productsFiltered && productIds.Count == 0)
                {
                    return new {ItemResult = new EmptyResult(), ShowImages = false};
                }

                if (ordersFiltered && orderIds.Count == 0)
                {
                    // An empty list is also what an unsearched call sends. A filter that matched
                    // nothing therefore gets a single (-1, -1) entry, which keeps it distinct from
                    // no filter.
                    orderIds.Add(new ResultIds(-1, -1));
                }

                if (productsFiltered && productIds.Count == 0)
                {
                    productIds.Add(new ResultIds(-1, -1));
                }
            }

            var items = await Manager.Connection.GetPendingList(orderIds, productIds, languageId
                , customerId, dateFrom.Date, dateTo.Date, skip, take, IdentityService.GetIdentity().CustomerGroupId);

            var itemCount = items.Set1.Count;

            // A row beyond take signals another page. With take 20 and 21 rows, hasNext is true
            // and the 21st row is dropped.
            var hasNext = itemCount > take;

            if (hasNext)
            {
                items.Set1.RemoveAt(itemCount - 1);
            }

            // The first row of the second result set supplies the number reported as Counntainer
            // and the ShowImages flag.
            return new { ItemResult = items, HasNext = hasNext, Counntainer = items.Set2[0]["Number"], ShowImages = items.Set2[0]["ShowImages"] };
        }

        /// <summary>
        /// Only credit-limit and earlier-open-period exceptions become an unconfirmed result with
        /// their message. Any other exception reaches ConfirmOrder's catch.
        /// </summary>
        private dynamic Confirm(int orderId)
        {
            try
            {
                SalesOrderService.AcceptDocument(orderId);
            }
            catch (Comarch.B2.Core.Interfaces.Exceptions.B2CreditLimitExceeded ex)
            {
                return new { IsConfirmed = false, Message = ex.Message };
            }
            catch (Comarch.B2.Sales.Interfaces.Period.Exception.B2EarlierOpenTradingPeriodException ex)
            {
                return new { IsConfirmed = false, Message = ex.Message };
            }


            return new { IsConfirmed = true, Message = String.Empty };
        }

        /// <summary>
        /// Returns true once DeleteDocument returns. Exceptions propagate to RemoveOrder, which
        /// turns them into false.
        /// </summary>
        private bool Remove(int orderId)
        {
            SalesOrderService.DeleteDocument(orderId);

            return true;
        }

        protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            var identity = IdentityService.GetIdentity();

            // The configuration is keyed by the current identity's customer and customer group,
            // not by the method's arguments.
            return await _configurationProvider.GetConfiguration(new CustomerIdentifier(identity.CustomerId,
                identity.CustomerGroupId));
        }
    }
}
