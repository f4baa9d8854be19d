/*
 * Serves package deliveries under api/Delivery: a paged, filtered package list, one package's
 * paged details, package states and document filter states. The list and detail calls take the
 * customer id from the caller's identity and pass Language.Current. The list also passes the
 * contact id, converts the string dates with DateTime.Parse and replaces a null filter with an
 * empty string before calling the delivery repository.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.Infrastructure;

namespace CustomerPanel.Controllers
{
    [RoutePrefix("api/Delivery")]
    public class DeliveryApiController : ApiController
    {
        private readonly IDeliveryRepository _repository;
        private readonly IDocumentFilterStateRepository _documentFilterStateRepository;

        public DeliveryApiController(IDeliveryRepository repository, IDocumentFilterStateRepository documentFilterStateRepository)
        {
            _repository = repository;
            _documentFilterStateRepository = documentFilterStateRepository;
        }

        /// <summary>
        /// Shares the bare route with Get(id, skip, top), and Web API selects between them by the
        /// query parameters present. Here skip and top page the list.
        /// </summary>
        [Route]
        public async Task<IHttpActionResult> Get(string filter, int stateId, string dateFrom, string dateTo, int skip, int top, bool getFilter, bool updateFilter, bool controlDate)
        {
            var identity = IdentityService.GetIdentity();
            var from = DateTime.Parse(dateFrom);
            var to = DateTime.Parse(dateTo);

            if (filter == null)
                filter = string.Empty;

            var result = await _repository.GetPackageList(Language.Current, identity.CustomerId, identity.ContactId, filter, stateId, from, to,
                 skip, top, getFilter, updateFilter, controlDate);

            return Ok(result);
        }

        [Route]
        public async Task<IHttpActionResult> Get(int id, int skip, int top)
        {
            var identity = IdentityService.GetIdentity();

            var result = await _repository.GetPackageDetails(Language.Current, identity.CustomerId, id, skip, top);

            return Ok(result);
        }

        [Route("states")]
        public async Task<IHttpActionResult> GetStates()
        {
            var result = await _repository.GetStates(Language.Current);

            return Ok(result);
        }

        [Route("filterStates")]
        public async Task<IHttpActionResult> GetFilterStates()
        {
            // The same lookup as the complaints controller, keyed by the Delivery document type.
            var result = await _documentFilterStateRepository.GetDocumentFilterStates(Data.Infrastructure.Documents.Const.Common.DocumentTypeId.Delivery);

            return Ok(result);
        }
    }
}
