/*
 * Exposes a GET endpoint under api/Configuration that returns the calling customer's
 * configuration. The action builds a customer identifier from the current identity, passes it to
 * the injected configuration provider and returns the result with 200 OK.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Results;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Security;

namespace CustomerPanel.Controllers
{
    [RoutePrefix("api/Configuration")]
    public class ConfigurationController : ApiController
    {
        private readonly IConfigurationProvider _configurationProvider;

        public ConfigurationController(IConfigurationProvider configurationProvider)
        {
            _configurationProvider = configurationProvider;
        }

        [HttpGet]
        public async Task<IHttpActionResult> GetForCustomer()
        {
            // Any failure is logged and reported only as a bare 500, so exception details never
            // reach the client.
            try
            {
                var customerIdentifier = PrepareCustomerIdentifier();
                // The provider call is awaited inside the try block, so its failures also fall
                // through to the catch below.
                var customerConfiguration = await _configurationProvider.GetConfiguration(customerIdentifier);
                return Ok(customerConfiguration);
            }
            catch (Exception ex)
            {
                Data.Helpers.Logger.Log(ex, true);
                return StatusCodeResponse(HttpStatusCode.InternalServerError);
            }
        }

        #region Private methods

        private static CustomerIdentifier PrepareCustomerIdentifier()
        {
            var identity = IdentityService.GetIdentity();
            // The group id is sent only when the application type is not XL; for XL the lookup
            // uses the customer id alone, with a null group.
            int? groupId = AppSettings.GetApplicationType != ApplicationType.XL
                ? identity.CustomerGroupId
                : (int?) null;

            return new CustomerIdentifier(identity.CustomerId, groupId);
        }

        private static IHttpActionResult StatusCodeResponse(HttpStatusCode httpStatusCode)
        {
            // Builds a response that carries only the status code and no body.
            return new ResponseMessageResult(new HttpResponseMessage(httpStatusCode));
        }

        #endregion
    }
}
