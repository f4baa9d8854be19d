using System.Linq;
using System.Transactions;
using System.Threading.Tasks;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.DatabaseTypes;
using CustomerPanel.Data.Infrastructure.Generic.Interface;
using CustomerPanel.Data.Infrastructure.Generic.Concrete;
using CustomerPanel.Data.Helpers;
using Altum;

namespace CustomerPanel.Data.Repositories.XL
{
    /// <summary>
    /// The OrdersRepository XL.
    /// Implements methods suitable for handling orders in a XL system.
    /// </summary>
    public class OrdersRepositoryXL : OrdersRepositoryBase
    {




        #region createOrderFromShoppingCart (Async)

        /// <summary>
        /// Converts shopping cart to order.
        /// </summary>
        /// <param name="languageId">The language id</param>
        /// <param name="customerId">The customer id</param>
        /// <param name="contactId">The contact id</param>
        /// <param name="cartId">The cart id</param>
        /// <returns>Forms a repository response, with order creation result (id, doc number) as object.</returns>
        public async Task<RepositoryGenericResponse> createOrderFromShoppingCart(byte languageId, int customerId, int contactId, byte cartId)
        {
            string deliverName = null;
            string deliverPostcode = null;
            string deliverCity = null;
            string deliverStreet = null;
            string details = null;
            string email = null;
            string phoneNumber = null;
            string deliverType = null;
            string payFormName = null;
            string invoiceRequiredPre = null;

            // TransactionScopeAsyncFlowOption.Enabled lets the ambient transaction follow the
            // method across its awaits. Without it the scope is lost after the first await, and
            // disposing it on another thread throws. ReadCommitted replaces the scope's default
            // Serializable level.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions()
            {
                IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted
            }, TransactionScopeAsyncFlowOption.Enabled))
            {
                string businessType = await GetBusinessType();
                bool isB2B = ReturnConfigElement(BooleanType.IsB2B);
                var result = await db.OrderDocuments.CreateOrderFromShoppingCartAsync(languageId, customerId, contactId, cartId, businessType);
                // The first row of the result holds the new order's id in its single int cell and
                // its document number.
                if (!Utility.IsResultArrayEmpty(result.ResultSetArray))
                {
                    var newlyCreatedOrderDocument = Utility.GetFirstRowFromResultArrayElement(result.ResultSetArray);
                    int newlyCreatedOrderDocumentId = Utility.GetSingleCellIntValueFromRow(newlyCreatedOrderDocument);
                    var documentNumber = Utility.ReturnRowCellValue(newlyCreatedOrderDocument, DataColumnNameString.DocumentNumber);
                    var docNumber = Utility.GetDocumentNumberFromRow(newlyCreatedOrderDocument, DataColumnNameString.DocumentNumber);

                    if (isB2B)
                    {
                        var clientConsultant = (int?)db.Consultants.GetAssassinedClientConsultant(customerId, 1);
                        var backofficeConsultant = (int?)db.Consultants.GetSalesConsultant(customerId);
                        var warehouse = (int?)db.CartItems.GetWarehouseFromCartPositions(cartId);
                        // Only the exact string "True" counts as true. Any other value, including
                        // null, gives false.
                        var isInvoiceRequired = invoiceRequiredPre == "True" ? true : false;

                        // The cart is closed inside the same transaction as the order, so both
                        // commit or roll back together.
                        await db.Carts.CloseCartAsync(cartId);
                        await db.OrderDocuments.UpdateDocumentDataAsync(newlyCreatedOrderDocumentId, deliverName, deliverPostcode, deliverCity, deliverStreet, details, email, phoneNumber, isInvoiceRequired, backofficeConsultant, clientConsultant, warehouse);
                    }
                    else
                    {
                        var data = await db.OrderDocuments.GetDocumentDetailsByIdAsync(newlyCreatedOrderDocumentId, languageId);
                        if (!Utility.IsDataSetArrayEmpty(data.ResultSetArray))
                        {
                            var newlyCreatedOrder = Utility.GetFirstRowFromResultArrayElement(data.ResultSetArray);

                            // Null cells become empty strings so that the mail parameters carry no
                            // nulls for these fields.
                            deliverName = Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.DeliverName) != null ? Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.DeliverName) : string.Empty;
                            deliverPostcode = Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.DeliverPostcode) != null ? Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.DeliverPostcode) : string.Empty;
                            deliverCity = Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.DeliverCity) != null ? Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.DeliverCity) : string.Empty;
                            deliverStreet = Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.DeliverStreet) != null ? Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.DeliverStreet) : string.Empty;
                            details = Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.Details) != null ? Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.Details) : string.Empty;
                            email = Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.Email) != null ? Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.Email) : string.Empty;
                            phoneNumber = Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.PhoneNumber) != null ? Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.PhoneNumber) : string.Empty;
                            deliverType = Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.DeliverType) != null ? Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.DeliverType) : string.Empty;
                            payFormName = Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.PayFormName) != null ? Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.PayFormName) : string.Empty;
                            invoiceRequiredPre = Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.InvoiceRequired) != null ? Utility.ReturnRowCellValue(newlyCreatedOrder, DataColumnNameString.InvoiceRequired) : string.Empty;
                        }
                    }
                    // The array always has two slots. The customer's address goes first and the
                    // shop's configured address second.
                    string[] to = new string[2];
                    // An empty or missing email leaves the first slot null instead of holding an
                    // empty address.
                    to[0] = !string.IsNullOrEmpty(email) ? email : null;
                    to[1] = Utility.EmailURL();

                    var customerMail = Utility.ReturnConfigElement(BooleanType.IsCustomerMailGeneric);
                    var globalMail = Utility.ReturnConfigElement(BooleanType.IsGlobalMailGeneric);

                    // Captured on the request thread because the pool thread used by Task.Run does
                    // not inherit HttpContext.Current or the thread culture.
                    var context = System.Web.HttpContext.Current;
                    var culture = System.Threading.Thread.CurrentThread.CurrentCulture;

                    // The two flags pick which mail settings are used for the customer message and
                    // for the shop's message.
                    var emailConfiguration = StartupConfiguration.GetEmailSettings(customerMail, globalMail);
                    dynamic mailParameters = new
                    {
                        DocumentNumber = documentNumber,
                        DocumentDocNumber = docNumber,
                        DeliverName = deliverName,
                        DeliverPostcode = deliverPostcode,
                        DeliverCity = deliverCity,
                        DeliverStreet = deliverStreet,
                        Details = details,
                        Email = email,
                        PhoneNumber = phoneNumber,
                        DeliverType = deliverType,
                        PayFormName = payFormName,
                        InvoiceRequired = invoiceRequiredPre,
                        LanguageId = languageId,
                        CustomerId = customerId,
                        ContactId = contactId,
                        CartId = cartId,
                    };

                    // Computed on the request thread before Task.Run, so it reads the current cart
                    // id while the request context is still in place.
                    var priceAndDeliveryPermissions = Converters.DivisibleBySevenDeterminingLogic(HelperMethods.GetCurrentShoppingCartId(), languageId, contactId);

                    // The task is not awaited. The method returns and the scope completes without
                    // waiting for the mail, so the outcome of sending does not change the response
                    // or the order.
                    var sendMailTask = System.Threading.Tasks.Task.Run(() =>
                    {
                        // Restores the captured request context and culture on the pool thread so
                        // that SendMail sees the same request and formats text in the caller's
                        // culture.
                        System.Web.HttpContext.Current = context;
                        System.Threading.Thread.CurrentThread.CurrentCulture = culture;

                        SendMail(new MailRepositoryBase(), to, emailConfiguration, mailParameters, MailType.Order, priceAndDeliveryPermissions);

                    });

                    // Complete is reached only on the success path. Disposing the scope without it
                    // rolls back the order creation and every other write done inside the scope.
                    scope.Complete();
                    return new RepositoryGenericResponse()
                    {
                        DatabaseResponse = (object)newlyCreatedOrderDocument,
                        Status = true
                    };
                }
                else
                {
                    // No row returned means no order was created, and the scope is disposed
                    // without Complete.
                    return new RepositoryGenericResponse()
                    {
                        DatabaseResponse = null,
                        Status = false
                    };
                }
            }
        }

        #endregion
    }
}
