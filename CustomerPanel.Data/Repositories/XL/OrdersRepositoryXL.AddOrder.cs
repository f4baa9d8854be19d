/*
 * Places a sales order from a customer's cart and then mails a confirmation. AddOrder refuses in
 * demo mode or when ordering is blocked, reads optional settings from the configuration, loads the
 * whole cart and runs the stored permission, delivery/payment and stock checks before creating
 * anything. The order is then created directly or, when extra parameters come back, through
 * AddApiOrder, and its id drives the query for email parameters. Mail goes out on a separate
 * thread that the method waits for, and any exception along the way becomes an Error response.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web;
using System.Xml.Serialization;
using Comarch.B2.Core.Interfaces;
using Comarch.B2.Sales.Interfaces;
using CustomerPanel.Data.DatabaseAdditionalTypes;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Article;
using CustomerPanel.Data.Infrastructure.Article.Responses;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.EmailPermissions.Concrete;
using CustomerPanel.Data.Infrastructure.Generic.Concrete;
using CustomerPanel.Data.Infrastructure.Generic.Const;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.IndexServiceInterface;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class OrdersRepositoryXL : OrdersRepositoryBase
    {
        /// <summary>
        /// Returns Success with the order result, or PermissionDenied, OrderParametersError,
        /// ExceededStockLevelError or Error, depending on which check stops the flow first.
        /// </summary>
        public async override System.Threading.Tasks.Task<RepositoryGenericResponse> AddOrder(byte languageId, int customerId, int contactId, byte cartId)
        {
            // In demo mode nothing is queried or created: the localized 'DemoMode' resource text
            // is logged and returned as the error message.
            if (LicenseHelper.Demo)
            {
                var demoMessage = await Manager.Connection.ExecuteScalarSqlAsync<string>("select CustomerPanel.GetResource(" + languageId + ", 'DemoMode')");
                Logger.Log(demoMessage, true);
                return new RepositoryGenericResponse(GenericResponseStatus.Error, new List<ErrorMessage>
                {
                    new ErrorMessage(demoMessage, true)
                });
            }

            // Assigned only at the end of the mail path and in the catch block; every other
            // outcome returns early from inside the try.
            RepositoryGenericResponse result;

            try
            {
                var config = await GetConfiguration();
                // A blocked configuration denies the order with an empty message before the cart
                // is even read.
                if (Convert.ToBoolean(config["OrderBlock"]))
                {
                    return new RepositoryGenericResponse(GenericResponseStatus.PermissionDenied, string.Empty);
                }

                // Optional settings stay null when the configuration has no value for them, so the
                // cart query receives null instead of a default.
                int? groupId = config["DefaultTwrGroup"] != null ? Convert.ToInt32(config["DefaultTwrGroup"]) : (int?)null;
                int? locationId = config["CompanyUnitId"] != null ? Convert.ToInt32(config["CompanyUnitId"]) : (int?)null;
                bool? useWarehouseForCalculatingStock = config["StockFromWarehouse"] != null ? Convert.ToBoolean(config["StockFromWarehouse"]) : (bool?)null;
                bool? calculateStocksOnXl = config["StockFunctionXl"] != null ? Convert.ToBoolean(config["StockFunctionXl"]) : (bool?)null;
                bool? calculateDiscount = config["CalculateDiscount"] != null ? Convert.ToBoolean(config["CalculateDiscount"]) : (bool?)null;
                bool? showImages = config["ShowImages"] != null ? Convert.ToBoolean(config["ShowImages"]) : (bool?)null;
                // WarehouseId and QuantityPriceValue are converted without a null check;
                // Convert.ToInt32 turns a null value into 0, so quantityPriceValue is never null
                // despite its nullable type.
                int warehouseId = Convert.ToInt32(config["WarehouseId"]);
                string warehouseName = config["WarehouseName"] != null ? config["WarehouseName"].ToString() : null;
                bool? getDeliveryCost = config["GetDeliveryCost"] != null ? Convert.ToBoolean(config["GetDeliveryCost"]) : (bool?)null;
                string sysCurrency = config["SysCurrency"] != null ? config["SysCurrency"].ToString() : null;
                int? aboveAvailableStockLevel = config["AboveAvailableStockLevel"] != null ? Convert.ToInt32(config["AboveAvailableStockLevel"]) : (int?)null;
                int? quantityPriceValue = Convert.ToInt32(config["QuantityPriceValue"]);
                bool? onlyEntirelyCompletion = config["OnlyEntirelyCompletion"] != null ? Convert.ToBoolean(config["OnlyEntirelyCompletion"]) : (bool?)null;

                // Page 0 with size int.MaxValue loads every cart line in one call, so the
                // permission check sees the whole cart.
                var sqlCart = await Manager.Connection.GetCartDetails(new List<ResultIds>(), languageId, customerId, contactId, Dictionary.SalesOrderType, cartId, true, 0, int.MaxValue,
                    ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), null, calculateDiscount, null, locationId, calculateStocksOnXl,
                    useWarehouseForCalculatingStock, showImages, warehouseId, warehouseName, sysCurrency, getDeliveryCost, aboveAvailableStockLevel, quantityPriceValue, onlyEntirelyCompletion, 600);

                // Each cart row becomes a (No, Id) pair; this list is what CheckOrderPermission
                // checks article by article.
                var cart = sqlCart.Set1.Select(row => new ArticleWithCartPosition((int)row["No"], (int)row["Id"])).ToList();

                // Three result sets come back: Set1 per-article permissions, Set2 the
                // delivery/payment flag and Set3 the stock flag, checked in that order below.
                Results<dynamic, dynamic, dynamic> permissionResult = await Manager.Connection.CheckOrderPermission(customerId, contactId, cartId, cart, groupId, null, locationId, calculateStocksOnXl,
                                                                          useWarehouseForCalculatingStock, aboveAvailableStockLevel, 600);
                // The cart repository decides success and collects the forbidden articles returned
                // to the caller on denial.
                var permissionToArticlesResult = _cartRepository.ProcessCheckPermissionToArticlesResults(permissionResult.Set1);

                if (!permissionToArticlesResult.Success)
                {
                    return new RepositoryGenericResponse(GenericResponseStatus.PermissionDenied, permissionToArticlesResult.ForbiddenArticles);
                }

                // Only the first row is read; an empty set would throw and end in the catch as an
                // Error response.
                if (Convert.ToBoolean(permissionResult.Set2[0]["DeliveryMethodAndPaymentFormAreEmpty"]))
                {
                    return new RepositoryGenericResponse(GenericResponseStatus.OrderParametersError, null);
                }

                if (Convert.ToBoolean(permissionResult.Set3[0]["ExceededStockLevelAndOrderingIsBlocked"]))
                {
                    return new RepositoryGenericResponse(GenericResponseStatus.ExceededStockLevelError, null);
                }

                // The same configuration is passed on, so order creation uses the settings already
                // read rather than reading them again.
                var orderOrApiParameters = await AddOrderOrGetApiParameters(languageId, customerId, contactId, cartId, config);

                Results<dynamic> orderResult = orderOrApiParameters;

                // A non-empty Set2 from AddOrderOrGetApiParameters means the order still has to be
                // created through the API. In that case orderResult holds the API result, and its
                // Set1[0]["Id"] is the order id used for the email.
                if (orderOrApiParameters.Set2.Count > 0)
                {
                    orderResult = await AddApiOrder(languageId, customerId, contactId, cartId, orderOrApiParameters);
                }

                // The order id comes from orderResult, so after the API branch it is the id the
                // API returned.
                Results<dynamic, dynamic, dynamic, dynamic> mailParameters = await Manager.Connection.GetParametersToEmail(languageId, customerId, contactId, Dictionary.OrderType, Convert.ToInt32(orderResult.Set1[0]["Id"]), ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId));

                // With no mail parameter rows the order still counts as placed and no mail is
                // sent.
                if (mailParameters.Set1.Count == 0)
                {
                    return new RepositoryGenericResponse(GenericResponseStatus.Success, orderResult);
                }

                var emailConfiguration = _configurationProvider.GetEmailConfiguration();
                if (emailConfiguration == null)
                {
                    return new RepositoryGenericResponse(GenericResponseStatus.Success, orderResult);
                }

                // Each slot holds an address or an empty string depending on its flag; with only
                // SendToContact set the array becomes { "", ContactEMail, "", "" }.
                var to = emailConfiguration.SendToCustomer ? mailParameters.Set1[0]["CustomerEMail"] : string.Empty;
                var cc = emailConfiguration.SendToContact ? mailParameters.Set1[0]["ContactEMail"] : string.Empty;
                var bcc1 = emailConfiguration.SendToSupervision ? mailParameters.Set1[0]["SupervisionEMail"] : string.Empty;
                var bcc2 = emailConfiguration.SendToCanvasser ? mailParameters.Set1[0]["CanvasserEMail"] : string.Empty;

                // When every flag is off, or all chosen addresses are empty, no mail thread is
                // started.
                if (to == string.Empty && cc == string.Empty && bcc1 == string.Empty && bcc2 == string.Empty)
                {
                    return new RepositoryGenericResponse(GenericResponseStatus.Success, orderResult);
                }

                // The request's HttpContext and culture are captured here because the new thread
                // does not carry them; EmailSend restores both before sending.
                OrdersRepositoryXLEmailParameters emailparam = new OrdersRepositoryXLEmailParameters()
                {
                    to = new string[] { to, cc, bcc1, bcc2 },
                    context = HttpContext.Current,
                    culture = Thread.CurrentThread.CurrentCulture,
                    mailParameters = mailParameters,
                    emailConfiguration = emailConfiguration,
                    priceAndDeliveryPermissions = new PriceAndDeliveryPermissions(
                                                        mailParameters.Set4[0]["PricePermission"],
                                                        mailParameters.Set4[0]["DeliveryPermission"])
                };

                // IsBackground keeps a stuck mail thread from keeping the process alive.
                Thread thread = new Thread(emailparam.EmailSend)
                {
                    IsBackground = true
                };
                thread.Start();
                // Join makes AddOrder wait until sending finishes; mail errors are logged inside
                // EmailSend, so the order is still reported as Success.
                thread.Join();
                result = new RepositoryGenericResponse(GenericResponseStatus.Success, orderResult);
            }
            catch (Exception ex)
            {
                // Exceptions from any step above, including the stored procedure calls, are logged
                // and returned with their message as a single Error entry.
                Logger.Log(ex, true);
                result = new RepositoryGenericResponse(GenericResponseStatus.Error, new List<ErrorMessage>() { new ErrorMessage(ex.Message, false) });
            }

            return result;
        }

        private partial class OrdersRepositoryXLEmailParameters
        {
            /// <summary>
            /// Typed as object and cast back to the result type inside EmailSend.
            /// </summary>
            public object mailParameters;
            /// <summary>
            /// Ordered as customer, contact, supervision and canvasser, matching the four slots
            /// filled in AddOrder.
            /// </summary>
            public string[] to;
            public HttpContext context;
            public CultureInfo culture;
            public EmailConfiguration emailConfiguration;
            public PriceAndDeliveryPermissions priceAndDeliveryPermissions;

            /// <summary>
            /// Runs on the mail thread: restores the request's HttpContext and culture (the template
            /// ~/Templates/Mails/order{xx}.html is chosen by the culture) and sends the order mail. A
            /// failure is logged here: thrown on this thread, it would end the process.
            /// </summary>
            public void EmailSend()
            {
                // Must run before SendMail so that code using HttpContext.Current and the current
                // culture sees the request's values.
                HttpContext.Current = context;
                Thread.CurrentThread.CurrentCulture = culture;
                try
                {
                    // Wait blocks this thread until the asynchronous send completes, and its
                    // failure surfaces here as an exception for the catch below.
                    new MailRepositoryBase().SendMail(to, emailConfiguration, (Results<dynamic, dynamic, dynamic>)mailParameters, MailType.Order, priceAndDeliveryPermissions).Wait();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, true);
                }
            }
        }
    }
}
