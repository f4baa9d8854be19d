using CustomerPanel.Data.Models.Altum.Views;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Infrastructure.CustomExceptions;
using CustomerPanel.Data.Infrastructure.Generic.Concrete;
using CustomerPanel.Data.Infrastructure.Generic.Interface;
using CustomerPanel.Data.Repositories.Common;
using CustomerPanel.Data.Repositories.Common.ImageSearch;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Web;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Repositories.Common.ArticleListNamespace;
using System.Threading.Tasks;
using System.Runtime.Caching;
using CustomerPanel.Data.Models.Altum.CDN;
using CustomerPanel.Data.Models.Altum.Stored_Procedures;
using CustomerPanel.Data.Repositories.Common.OrderListNamespace;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class OrdersRepositoryAltum : OrdersRepositoryBase
    {
        /// <summary>
        /// Records the order and its email-queue row, then mails a confirmation built from the
        /// first cart row. Any failure before the send is logged and still reported as success;
        /// only a failed send reports false.
        /// </summary>
        public async Task<RepositoryGenericResponse> MailConfimationReceiptOrder(byte languageId, int customerId, int contactId, byte cartId)
        {
            var stringConnection = System.Configuration.ConfigurationManager.ConnectionStrings["CDN_API_CONNECTION_STRING"].ConnectionString;
            var sourceDatabase = System.Configuration.ConfigurationManager.AppSettings["SOURCE_DATABASE"];

            // Captured on the request thread because the background send runs on a pool thread
            // where HttpContext.Current and the request culture are not set.
            var context = HttpContext.Current;
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Four fixed recipient slots filled from the cart row; any of them may be null.
                var to = new string[4];
                var documentId = 0;
                var stg_rowId = 0;

                var productsMailTable = new List<object>();
                dynamic mailParameters = new object();
                IList<sp_CustomerCart_Get> sp_customerCart;

                using (System.Data.SqlClient.SqlConnection connection = new System.Data.SqlClient.SqlConnection(stringConnection))
                {
                    var dt = DateTime.Now;

                    // The database name comes from configuration and is concatenated, so it must
                    // be a valid identifier; SCOPE_IDENTITY returns the new row id as the document
                    // id.
                    string sqlInsertOrder = "INSERT INTO " + sourceDatabase + ".[CDN].[OrderParameters] ([Time], CatalogId,CartId,CustomerID,ContactID,[Login],LanguageId,[Status],RetryCounter) " +
                        "VALUES (@Time,@CatalogId,@CartId,@CustomerID,@ContactID, @Login,@LanguageId,@Status,@RetryCounter); " +
                        "SELECT CAST(SCOPE_IDENTITY() as int)";

                    using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(sqlInsertOrder, connection))
                    {
                        command.Parameters.Add("@Time", System.Data.SqlDbType.DateTime).Value = dt;
                        command.Parameters.Add("@CatalogId", System.Data.SqlDbType.Int).Value = 5;   
                        command.Parameters.Add("@CartId", System.Data.SqlDbType.Int).Value = cartId;
                        command.Parameters.Add("@CustomerID", System.Data.SqlDbType.Int).Value = customerId;
                        // A contact id of zero is stored as NULL rather than 0.
                        command.Parameters.Add("@ContactID", System.Data.SqlDbType.Int).Value = (contactId == 0 ? (object)DBNull.Value : contactId);
                        // The login parameter is capped at 30 characters.
                        command.Parameters.Add("@Login", System.Data.SqlDbType.NVarChar, 30).Value = System.Web.HttpContext.Current.User.Identity.Name;
                        command.Parameters.Add("@LanguageId", System.Data.SqlDbType.NVarChar).Value = languageId;
                        command.Parameters.Add("@Status", System.Data.SqlDbType.Int).Value = 0;
                        command.Parameters.Add("@RetryCounter", System.Data.SqlDbType.Int).Value = 0;

                        connection.Open();
                        // The cast assumes the insert produced an identity; a null result throws
                        // and lands in the outer catch.
                        documentId = (int)command.ExecuteScalar();


                        // Queues the email with both times set to now, so it is eligible for a
                        // first try immediately.
                        string sqlinsertemailprocessing = "INSERT INTO " + sourceDatabase + ".[CDN].[EmailProcessing] ([Time],[TimeNextTry],[DocumentId],[RetryCounter],[Status],[OrderParametersId]) " +
                            "VALUES (@Time, @TimeNextTry, @DocumentId, @RetryCounter, @Status, @OrderParametersId); " +
                            "SELECT CAST(SCOPE_IDENTITY() as int)";

                        using (System.Data.SqlClient.SqlCommand commandMail = new System.Data.SqlClient.SqlCommand(sqlinsertemailprocessing, connection))
                        {
                            commandMail.Parameters.Add("@Time", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                            commandMail.Parameters.Add("@TimeNextTry", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
                            commandMail.Parameters.Add("@DocumentId", System.Data.SqlDbType.Int).Value = documentId;
                            commandMail.Parameters.Add("@RetryCounter", System.Data.SqlDbType.Int).Value = 0;
                            commandMail.Parameters.Add("@Status", System.Data.SqlDbType.Int).Value = 0;
                            // The same order id fills both DocumentId and OrderParametersId.
                            commandMail.Parameters.Add("@OrderParametersId", System.Data.SqlDbType.Int).Value = documentId;

                            commandMail.ExecuteScalar();
                        }
                        
                        

                        // Runs on the already open connection, after both inserts, so the order
                        // rows exist even if reading the cart fails.
                        sp_customerCart = await connection.SqlWithAsync<sp_CustomerCart_Get>("CDN.sp_CustomerCart_Get", new { LanguageId = languageId, ShoppingCardId = cartId });

                        connection.Dispose();



                        // Only the first cart row is used; an empty result throws here, after the
                        // order was already stored.
                        stg_rowId = sp_customerCart[0].stg_RowId;

                        // The price list therefore holds at most one product.
                        productsMailTable.Add(new
                        {
                            ref_ProductName = sp_customerCart[0].ProductName,
                            SalesUnit = sp_customerCart[0].SalesUnitOf,
                            Threshold = ((sp_customerCart[0].Threshold == 1) || (sp_customerCart[0].Threshold == 3)) ? true : false,

                            Quantity = sp_customerCart[0].Quantity,
                            RetailPriceGross = sp_customerCart[0].RetailPriceGross,
                            UnitPriceGross = sp_customerCart[0].UnitPriceGross,
                            RetailUnitPriceGross = sp_customerCart[0].RetailUnitPriceGross,

                            DescriptionProduct = sp_customerCart[0].DescriptionProduct,
                            ShortDescriptionProduct = sp_customerCart[0].ShortDescriptionProduct
                        });

                        // Address and name fields are URL-encoded before going into the mail
                        // parameters.
                        mailParameters = new
                        {
                            ref_RowID = stg_rowId,
                            DepotCode = (System.Web.HttpContext.Current.Session[CommonDefines.DEPOT_CODE] == null) ? "0" : (string)HttpContext.Current.Session[CommonDefines.DEPOT_CODE],

                            to_name = HttpUtility.UrlEncode(sp_customerCart[0].EContactName),

                            to_address = HttpUtility.UrlEncode(sp_customerCart[0].ECustomerAddress2),
                            to_city = HttpUtility.UrlEncode(sp_customerCart[0].ECustomerCity),
                            to_code = HttpUtility.UrlEncode(sp_customerCart[0].ECustomerPostcode),

                            from_address = HttpUtility.UrlEncode(sp_customerCart[0].SenderCompanyAddress2),
                            from_city = HttpUtility.UrlEncode(sp_customerCart[0].SenderCompanyCity),
                            from_code = HttpUtility.UrlEncode(sp_customerCart[0].SenderCompanyPostcode),

                            priceList = productsMailTable
                        };
                    }
                }

                EmailConfiguration emailConfiguration = new EmailConfiguration();

                // These reads happen after the connection block, so the cart list must still hold
                // at least one row.
                to[0] = sp_customerCart[0].ToMailAddress4;
                to[1] = sp_customerCart[0].ToMailAddress4_2;
                to[2] = sp_customerCart[0].ToMailAddress2;
                to[3] = sp_customerCart[0].ECustomerEmail;

                // The sender address and its display name are both the configured login.
                MailAddress from = new MailAddress(emailConfiguration.EmailCredentials.Login, emailConfiguration.EmailCredentials.Login);

                string mailBody;
                Repositories.Common.MailsBodyValues mailValue = new Repositories.Common.MailsBodyValues();
                mailBody = mailValue.GetNewOrderMailBody3(mailParameters, sp_customerCart[0].IOBDocId, customerId, contactId);


                string mailSubject;
                mailSubject = mailValue.GetSubject(mailParameters, sp_customerCart[0].IOBDocId, customerId, contactId);

                try
                {
                    // The send runs on a pool thread; the captured context and culture are
                    // restored first so that code relying on HttpContext.Current and
                    // culture-dependent formatting behaves as on the request thread.
                    Task sendMail = Task.Factory.StartNew(() => {
                        HttpContext.Current = context;
                        Thread.CurrentThread.CurrentCulture = culture;

                        new MailRepositoryBase().SendMail(to, emailConfiguration, mailParameters, MailType.Order);
                    });
                    // Awaiting rethrows a send exception into the inner catch, so the status check
                    // below is reached only after a successful run.
                    await sendMail;

                    return new RepositoryGenericResponse(languageId, (sendMail.Status == TaskStatus.RanToCompletion && sendMail.Exception == null), "Order has been successfully placed.");
                }
                catch (Exception ex)
                {
                    // Reached only when the send itself fails; the order and queue rows are
                    // already stored.
                    return new RepositoryGenericResponse(languageId, false, "Send mail error");
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteToFile("MailConfimationReceiptOrder (OrdersRepositoryAltum) : " + ex.ToString());
                // Reports true even though the order or mail step failed; the exception is only
                // written to the log.
                return new RepositoryGenericResponse(languageId, true, "Order mail confirmation not send.");
            }
        }
    }
}
