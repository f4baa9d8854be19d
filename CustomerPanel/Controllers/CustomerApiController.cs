/*
 * Returns data about the signed-in customer under api/Customer: its details, its contacts and
 * header parameters. Each action reads the identity from IdentityService and passes the customer
 * id to the customer repository, adding the contact id for details and header. The result is
 * wrapped in Ok.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.Infrastructure;

namespace CustomerPanel.Controllers
{
    [RoutePrefix("api/Customer")]
    public class CustomerApiController : ApiController
    {
        private readonly ICustomerRepository _repository;
 
        public CustomerApiController(ICustomerRepository repository)
        {
            _repository = repository;
        }
 
        [Route]
        public async Task<IHttpActionResult> Get()
        {
            var identity = IdentityService.GetIdentity();
 
            var result = await _repository.GetCustomerDetails(Language.Current, identity.CustomerId, identity.ContactId);
 
            return Ok(result);
        }
 
        [Route("contacts")]
        public async Task<IHttpActionResult> GetContatcs()
        {
            var identity = IdentityService.GetIdentity();
            var result = await _repository.GetCustomerContacts(Language.Current, identity.CustomerId);
 
            return Ok(result);
        }

        [Route("header")]
        public async Task<IHttpActionResult> GetHeaderParameters()
        {
            var identity = IdentityService.GetIdentity();

            // Unlike the other two calls, this one passes no language, only the two ids.
            var result = await _repository.GetHeaderParameters(identity.CustomerId, identity.ContactId);

            return Ok(result);
        }
    }
}
