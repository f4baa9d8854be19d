/*
 * Places an order from a customer's cart and then, when set up, emails a confirmation about it. In
 * demo mode it only fetches a localized message, logs it and returns an error. Otherwise it first
 * runs a permission check whose first two result sets can stop the order. It then builds the
 * order, sends it through AddApiOrder when the second set has rows, and loads mail settings for
 * the resulting order Id. Mail is sent on a separate thread that carries over the request's
 * HttpContext and culture, and exceptions from these steps are logged and returned as an error
 * response.
 */
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Generic.Concrete;
using CustomerPanel.Data.Repositories.Base;
using Insight.Database;
using System;
using System.Data.SqlTypes;
using System.Threading;
using System.Threading.Tasks;


namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class OrdersRepositoryAltum : CustomerPanel.Data.Repositories.Base.OrdersRepositoryBase
    {
        /// <summary>
        /// Returns Success with the order result once the order steps finish, a specific status
        /// when the permission check blocks the order, and Error for demo mode or a caught
        /// exception.
        /// </summary>
        public override async Task<RepositoryGenericResponse> AddOrder(byte languageId, int customerId, int contactId, byte cartId)
        {
        #region Operation
            //-antispam/S
            if (Helpers.LicenseHelper.Demo == true)
            {
                // Looks up the demo-mode text in the caller's language so the same message can be
                // both logged and returned to the user.
                string message = await this.Manager.Connection.ExecuteScalarSqlAsync<string>("select CustomerPanel.GetResource(" + languageId + ", 'DemoMode')");

                Helpers.Logger.Log(message, true);
                return new RepositoryGenericResponse(Infrastructure.Generic.Const.GenericResponseStatus.Error, new { ErrorMessage = new Helpers.ErrorMessage(message, true) });
            }
            //-antispam/E

            try
            {
                //warehouse check/S
                Results<dynamic, dynamic, dynamic> results = await this.Manager.Connection
                    .CheckOrderPermission(customerId: customerId, contactId: contactId, cartId: cartId, customerGroupId: Security.IdentityService.GetIdentity().CustomerGroupId);

                // Only the first row of each set is read, so an empty set throws on indexing and
                // ends in the catch block as a generic Error.
                if (results.Set1[0]["DeliveryMethodAndPaymentFormAreEmpty"])
                    return new RepositoryGenericResponse(Infrastructure.Generic.Const.GenericResponseStatus.OrderParametersError, null);

                if (results.Set2[0]["ExceededStockLevelAndOrderingIsBlocked"])
                    return new RepositoryGenericResponse(Infrastructure.Generic.Const.GenericResponseStatus.ExceededStockLevelError, null);
                //warehouse check/E

                //Get order/S
                Results<dynamic, dynamic, dynamic, dynamic> orderResult = await this.AddOrderOrGetApiParameters(languageId, customerId, contactId, cartId, null);


                //send order to api
                Results<dynamic> result = orderResult;
                // When the second set has rows, the API result replaces the local one, so both the
                // Id used for mail and the returned data come from AddApiOrder.
                if (orderResult.Set2.Count > 0)
                {
                    Results<dynamic> apiResult = await this.AddApiOrder(languageId, customerId, contactId, cartId, orderResult);
                    result = apiResult;
                }

                //maile/S
                dynamic mailParameters = (await GetParametersToEmail(languageId, customerId, contactId, Convert.ToInt32(result.Set1[0]["Id"])));

                // No mail-settings row means there is nothing to configure mail from, and the
                // order still counts as a success.
                if (mailParameters.Set1.Count == 0)
                {
                    return new RepositoryGenericResponse(Infrastructure.Generic.Const.GenericResponseStatus.Success, result);
                }

                string ServerSMTP = mailParameters.Set1[0]["ServerSMTP"].ToString();
                string UserSMTP = mailParameters.Set1[0]["UserSMTP"].ToString();
                string PasswordSMTP = mailParameters.Set1[0]["PasswordSMTP"].ToString();
                string SenderAddressSMTP = mailParameters.Set1[0]["SenderAddressSMTP"].ToString();
                string SenderNameSMTP = mailParameters.Set1[0]["SenderNameSMTP"].ToString();
                string ConfirmAddressSMTP = mailParameters.Set1[0]["ConfirmAddressSMTP"].ToString();
                string PortSMTP = mailParameters.Set1[0]["PortSMTP"].ToString();
                // These direct casts unbox the dynamic column values, so the columns must hold
                // exactly bool and byte; a null or other type throws after the order steps above
                // have already run.
                bool AnonymousLoginSMTP = (bool)mailParameters.Set1[0]["AnonymousLoginSMTP"];
                byte ProtocolSMTP = (byte)mailParameters.Set1[0]["ProtocolSMTP"];
                bool SendToCustomer = (bool)mailParameters.Set1[0]["SendToCustomer"];
                bool SendToContact = (bool)mailParameters.Set1[0]["SendToContact"];
                bool SendToSupervision = (bool)mailParameters.Set1[0]["SendToSupervision"];
                bool SendToCanvasser = (bool)mailParameters.Set1[0]["SendToCanvasser"];

                EmailConfiguration emailConfiguration = new EmailConfiguration(
                    serverSMTP: ServerSMTP,
                    userSMTP: UserSMTP,
                    password: PasswordSMTP,
                    senderAddressSMTP: SenderAddressSMTP,
                    senderNameSMTP: SenderNameSMTP,
                    confirmAddressSMTP: ConfirmAddressSMTP,
                    portSMTP: PortSMTP,
                    anonymousLoginSMTP: AnonymousLoginSMTP,
                    protocolSMTP: ProtocolSMTP,
                    sendToCustomer: SendToCustomer,
                    sendToContact: SendToContact,
                    sendToSupervision: SendToSupervision,
                    sendToCanvasser: SendToCanvasser
                );

                // Each address is taken only when its send flag is set; otherwise an empty string
                // marks that recipient slot as unused.
                dynamic CustomerEMail = emailConfiguration.SendToCustomer == true ? mailParameters.Set1[0]["CustomerEMail"] : String.Empty;
                dynamic ContactEMail = emailConfiguration.SendToContact == true ? mailParameters.Set1[0]["ContactEMail"] : String.Empty;
                dynamic SupervisionEMail = emailConfiguration.SendToSupervision == true ? mailParameters.Set1[0]["SupervisionEMail"] : String.Empty;
                dynamic CanvasserEMail = emailConfiguration.SendToCanvasser == true ? mailParameters.Set1[0]["CanvasserEMail"] : String.Empty;

                // If all four slots are empty there is no one to mail, so it returns Success
                // without starting the mail thread.
                if(CustomerEMail == string.Empty &&
                ContactEMail == string.Empty &&
                SupervisionEMail == string.Empty &&
                CanvasserEMail == String.Empty)
                {
                    return new RepositoryGenericResponse(Infrastructure.Generic.Const.GenericResponseStatus.Success, result);
                }


                // All four slots are kept in this fixed order, customer, contact, supervision and
                // canvasser, including empty ones, and SendMail receives the array as is.
                string[] to = new string[4]
                {
                    CustomerEMail,
                    ContactEMail,
                    SupervisionEMail,
                    CanvasserEMail
                };

                // HttpContext.Current and the current culture belong to the running thread, so
                // they are captured here and set again inside the new thread before SendMail runs.
                System.Web.HttpContext context = System.Web.HttpContext.Current;
                System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;

                System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                {
                    System.Web.HttpContext.Current = context;
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;

                    //Generowanie maila/S
                    new MailRepositoryBase().SendMail(to, emailConfiguration, mailParameters, Helpers.MailType.Order);
                    //Generowanie maila/E
                }));
                // A background thread does not keep the process alive if the application shuts
                // down while mail is being sent.
                thread.IsBackground = true;
                thread.Start();
                // Join blocks the caller until SendMail returns, so the Success response is only
                // sent after the mail step ends.
                thread.Join();

                return new RepositoryGenericResponse(Infrastructure.Generic.Const.GenericResponseStatus.Success, result);
            }
            catch (System.Exception ex)
            {
                // Failures from the order, lookup and setting steps are logged and reported as
                // Error carrying the exception message.
                Helpers.Logger.Log(ex, true);
                return new RepositoryGenericResponse(Infrastructure.Generic.Const.GenericResponseStatus.Error, new { ErrorMessage = new Helpers.ErrorMessage(ex.Message, false) });
            }
        #endregion;
        }
    }
}
