/*
 * Creates a sales inquiry from a customer's cart and can e-mail a notice about it. AddInquiry
 * refuses in demo mode with a localized error. Otherwise AddInquiryFromCart reads the customer's
 * settings through GetConfiguration and loads the cart details. It checks article permissions
 * through the cart repository, builds a text description and stores the inquiry through the
 * connection. It then fetches the mail parameters and sends the notice on a separate thread that
 * carries over the request's HttpContext and culture, and waits for that thread. Errors in the
 * cart path are logged and returned as Error responses instead of being thrown.
 */
using CustomerPanel.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Insight.Database;
using CustomerPanel.Data.DatabaseAdditionalTypes;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Article.Responses;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Generic.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.IndexServiceInterface;

namespace CustomerPanel.Data.Repositories.XL
{
    /// <summary>
    /// XL variant of the inquiry repository: it overrides adding an inquiry and resolving the
    /// configuration.
    /// </summary>
    public class InquiriesRepositoryXL : InquiriesRepositoryBase
    {
        /// <summary>
        /// All three dependencies go to the base constructor; the methods below reach them through
        /// Manager, _cartRepository and _configurationProvider.
        /// </summary>
        public InquiriesRepositoryXL(Helpers.ISqlConnectionManager manager,
            ICartRepository cartRepository, Infrastructure.Configuration.Abstract.IConfigurationProvider configurationProvider) : base(manager, cartRepository, configurationProvider)
        {
        }

        public override async Task<RepositoryGenericResponse> AddInquiry(
            byte languageId,
            int customerId,
            int contactId,
            byte cartId)
        {
            // In demo mode no inquiry is written. The message is read from the 'DemoMode' database
            // resource in the caller's language, logged, and returned inside an Error response.
            if(LicenseHelper.Demo)
            {
                string demoResourse = await Manager.Connection.ExecuteScalarSqlAsync<string>($"select CustomerPanel.GetResource({languageId}, 'DemoMode')");
                Logger.Log(demoResourse, true);
                return new RepositoryGenericResponse(Infrastructure.Generic.Const.GenericResponseStatus.Error, new Failure<ErrorMessage>(new ErrorMessage(demoResourse, true)));
            }
            return await AddInquiryFromCart(languageId, customerId, contactId, cartId);
        }

        /// <summary>
        /// The inquiry from the cart, once the licence allows it (AddInquiry checks it before).
        /// </summary>
        internal async Task<RepositoryGenericResponse> AddInquiryFromCart(byte languageId, int customerId, int contactId, byte cartId)
        {
            try
            {
                // This is null when the application language has no ERP mapping; the null is
                // passed on unchanged to GetCartDetails.
                int? erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);
                List<ResultIds> cartIds = new List<ResultIds>();
                IReadOnlyDictionary<string, object> configuration = await GetConfiguration();
                // Each optional setting is converted only when its value is non-null, so a null
                // value becomes a null parameter. The dictionary indexer throws on an absent key,
                // and the catch below turns that into an Error response.
                string syscurrency = (configuration["SysCurrency"] != null) ? configuration["SysCurrency"].ToString() : null;
                var courseNumber = (configuration["CourseNumber"] != null) ? Convert.ToInt32(configuration["CourseNumber"]) : (int?)null;
                var withoutKgo = (configuration["WithoutKgo"] != null) ? Convert.ToInt32(configuration["WithoutKgo"]) : (int?)null;
                var seriaWgKartyKnt = (configuration["SeriaWgKartyKnt"] != null) ? Convert.ToBoolean(configuration["SeriaWgKartyKnt"]) : (bool?)null;
                var stockFromWarehouse = (configuration["StockFromWarehouse"] != null) ? Convert.ToBoolean(configuration["StockFromWarehouse"]) : (bool?)null;
                var companyUnitId = (configuration["CompanyUnitId"] != null) ? Convert.ToInt32(configuration["CompanyUnitId"]) : (int?)null;
                var useStockFunctionXl = (configuration["StockFunctionXl"] != null) ? Convert.ToBoolean(configuration["StockFunctionXl"]) : (bool?)null;
                var calculateDiscount = (configuration["CalculateDiscount"] != null) ? Convert.ToBoolean(configuration["CalculateDiscount"]) : (bool?)null;
                var showImages = (configuration["ShowImages"] != null) ? Convert.ToBoolean(configuration["ShowImages"]) : (bool?)null;
                // This value and QuantityPriceValue have no null guard, and Convert.ToInt32 turns
                // a null value into 0. For example, a stored null WarehouseId is sent as warehouse
                // 0.
                var warehouseId = Convert.ToInt32(configuration["WarehouseId"]);
                var warehouseName = (configuration["WarehouseName"] != null) ? configuration["WarehouseName"].ToString() : null;
                var getDeliveryCost = (configuration["GetDeliveryCost"] != null) ? Convert.ToBoolean(configuration["GetDeliveryCost"]) : (bool?)null;
                var aboveAvailableStockLevel = (configuration["AboveAvailableStockLevel"] != null) ? Convert.ToInt32(configuration["AboveAvailableStockLevel"]) : (int?)null;
                var quantityPriceValue = Convert.ToInt32(configuration["QuantityPriceValue"]);
                var onlyEntirelyCompletion = (configuration["OnlyEntirelyCompletion"] != null) ? Convert.ToBoolean(configuration["OnlyEntirelyCompletion"]) : (bool?)null;

                // cartIds is passed empty. Set1 holds the cart rows used for the permission check
                // and the description. The first row of Set3 supplies the recipient and the sender
                // text.
                var results = await
                    Manager.Connection.GetCartDetails(
                        cartIds,
                        languageId,
                        customerId,
                        contactId,
                        Helpers.Dictionary.SalesOrderType,
                        cartId,
                        false,
                        0,
                        Int32.MaxValue,
                        erpLanguageId,
                        null,
                        calculateDiscount,
                        null,
                        companyUnitId,
                        useStockFunctionXl,
                        stockFromWarehouse,
                        showImages,
                        warehouseId,
                        warehouseName,
                        syscurrency,
                        getDeliveryCost,
                        aboveAvailableStockLevel,
                        quantityPriceValue,
                        onlyEntirelyCompletion,
                        600
                    );

                // Each cart row is paired by its "No" and "Id" columns, so the permission check
                // can name the rows it rejects.
                var articlesWithPositions = results.Set1.Select((row) => new ArticleWithCartPosition((int)row["No"], (int)row["Id"])).ToList();
                var articlesRightsResponse = await _cartRepository.CheckArticlesPermissions(articlesWithPositions);

                // When the check fails, nothing is stored and the forbidden articles are returned
                // with PermissionDenied.
                if (!articlesRightsResponse.Success)
                {
                    return new RepositoryGenericResponse(Infrastructure.Generic.Const.GenericResponseStatus.PermissionDenied, articlesRightsResponse.ForbiddenArticles);
                }

                // An empty Set3 makes this index throw, and the catch returns an Error.
                string to = results.Set3[0].SourceNumberSI;
                string senderEMail = results.Set3[0].DescriptionSI;

                // The first line holds the sender text, then one line per row. For example, code
                // A1, name Bolt, quantity 5 and unit pcs give "[A1] Bolt 5 pcs".
                StringBuilder description = new StringBuilder();
                description.Append(senderEMail).Append(Environment.NewLine);
                foreach (var row in results.Set1)
                {
                    // The auxiliary unit wins whenever it is set; the basic unit is only a
                    // fallback.
                    var unit = row.AuxiliaryUnit != null ? row.AuxiliaryUnit : row.BasicUnit;
                    description.Append("[").Append(row.Code).Append("] ").Append(row.Name).Append(" ").Append(row.Quantity).Append(" ").Append(unit).Append(Environment.NewLine);
                }

                // resultIds is dynamic; only its Id and Number members are read below.
                dynamic resultIds = await Manager.Connection.AddInquiry(customerId, contactId, cartId, to, description.ToString(), syscurrency, courseNumber, withoutKgo, seriaWgKartyKnt, 600);
                Results<dynamic, dynamic, dynamic, dynamic> mailParameters = await Manager.Connection.GetParametersToEmail(
                    languageId,
                    customerId,
                    contactId,
                    Dictionary.InquiryType,
                    resultIds.Id,
                    ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId));

                // With no mail rows, the result is Success carrying the whole resultIds object
                // instead of the two-element array used in the other branches.
                if (mailParameters.Set1.Count > 0)
                {
                    var configurationEmail = _configurationProvider.GetEmailConfiguration();

                    //prepare rights to send
                    if (configurationEmail == null)
                    {
                        return null;
                    }
                    // Each flag in the e-mail configuration decides whether the matching address
                    // from the first mail row is used; a disabled recipient stays an empty string.
                    var customerEmail = (configurationEmail.SendToCustomer) ? mailParameters.Set1[0]["CustomerEMail"] : string.Empty;
                    var contactEmail = configurationEmail.SendToContact ? mailParameters.Set1[0]["ContactEMail"] : string.Empty;
                    var supervisionEmail = configurationEmail.SendToSupervision ? mailParameters.Set1[0]["SupervisionEMail"] : string.Empty;
                    var canvasserEmail = configurationEmail.SendToCanvasser ? mailParameters.Set1[0]["CanvasserEMail"] : string.Empty;

                    // Mail is sent only when at least one address is non-empty. Both branches
                    // return Success with Number and Id.
                    if (customerEmail != string.Empty || contactEmail != string.Empty || supervisionEmail != string.Empty || canvasserEmail != string.Empty)
                    {
                        // Recipients keep a fixed order (customer, contact, supervision,
                        // canvasser), and empty entries stay in the array.
                        string[] recipients = new string[4];
                        recipients[0] = customerEmail;
                        recipients[1] = contactEmail;
                        recipients[2] = supervisionEmail;
                        recipients[3] = canvasserEmail;
                        // HttpContext.Current and the culture belong to the current thread, so
                        // they are captured here and set again inside the new thread before
                        // SendMail runs.
                        var context = HttpContext.Current;
                        var culture = Thread.CurrentThread.CurrentCulture;
                        var mailThread = new Thread(() =>
                        {
                            HttpContext.Current = context;
                            Thread.CurrentThread.CurrentCulture = culture;
                            new MailRepositoryBase().SendMail(recipients,
                                configurationEmail,
                                mailParameters,
                                MailType.Inquiry);
                        }) { IsBackground = true };
                        mailThread.Start();
                        // Join blocks until the mail thread ends, so the response is returned only
                        // after sending has finished.
                        mailThread.Join();
                        return new RepositoryGenericResponse(Infrastructure.Generic.Const.GenericResponseStatus.Success, new object[] { resultIds.Number, resultIds.Id });
                    }
                    else
                    {
                        return new RepositoryGenericResponse(Infrastructure.Generic.Const.GenericResponseStatus.Success, new object[] { resultIds.Number, resultIds.Id });
                    }
                }
                else
                {
                    return new RepositoryGenericResponse(Infrastructure.Generic.Const.GenericResponseStatus.Success, resultIds);
                }
            }
            catch (Exception e)
            {
                // Any exception from the steps above, such as a conversion, an indexing or a
                // database failure, is logged and its message returned in an Error response.
                Logger.Log(e, true);
                return new RepositoryGenericResponse(Infrastructure.Generic.Const.GenericResponseStatus.Error, new Failure<ErrorMessage>(new ErrorMessage(e.Message, false)));
            }
        }

        /// <summary>
        /// The configuration is looked up by the customer id of the current identity, with null as
        /// the second identifier part.
        /// </summary>
        protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            var identity = IdentityService.GetIdentity();
            return await _configurationProvider.GetConfiguration(new CustomerIdentifier(identity.CustomerId, null));
        }
    }
}
