/*
 * Serves inquiry operations over HTTP under api/inquiries for the signed-in customer. Actions that
 * touch inquiry data read the caller from IdentityService and pass its customer id (and for
 * listing and adding, its contact id) with the current language to the inquiries repository, then
 * return the repository result as the response body. The PUT, POST and DELETE actions all carry
 * the anti-forgery header attribute. Filter states come from a separate document filter state
 * repository, keyed by the inquiry document type.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using CustomerPanel.Infrastructure;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.Models;
using CustomerPanel.Data.Infrastructure.DocumentFilterState.Abstract;

namespace CustomerPanel.Controllers
{
    [RoutePrefix("api/inquiries")]
    public class InquiriesApiController : ApiController
    {
        private readonly IInquiriesRepository _repository;
        private readonly IDocumentFilterStateRepository _documentFilterStateRepository;

        public InquiriesApiController(
          IInquiriesRepository repository,
          IDocumentFilterStateRepository documentFilterStateRepository
        )
        {
            _repository = repository;
            _documentFilterStateRepository = documentFilterStateRepository;
        }

        [Route]
        public async Task<IHttpActionResult> Get(string filter, int stateId, string dateFrom, string dateTo,
            int skip, int top, bool getFilter, bool updateFilter, bool controlDate)
        {
            var identity = IdentityService.GetIdentity();
            // DateTime.Parse uses the current culture and throws on a null or unparsable string,
            // so both dates must arrive in a form that culture can read.
            var parsedDateFrom = DateTime.Parse(dateFrom);
            var parsedDateTo = DateTime.Parse(dateTo);

            // A missing filter query value binds as null; replacing it with an empty string means
            // the repository always receives a string.
            if (filter == null)
            {
                filter = string.Empty;
            }

            // skip and top page the list, while getFilter, updateFilter and controlDate are passed
            // through unchanged, so their effect is decided by the repository.
            var inquiries = await _repository.GetInquiryList(
                Language.Current,
                identity.CustomerId,
                identity.ContactId,
                filter,
                stateId,
                parsedDateFrom,
                parsedDateTo,
                skip,
                top,
                getFilter,
                updateFilter,
                controlDate
            );

            return Ok(inquiries);
        }

        [Route("{id:int}")]
        public async Task<IHttpActionResult> Get(int id)
        {
            var identity = IdentityService.GetIdentity();
            // Only the customer id scopes this lookup; the contact id is not passed.
            var result = await _repository.GetInquiryDetails(Language.Current, identity.CustomerId, id);

            return Ok(result);
        }

        [Route("newInquiryConfig")]
        public async Task<IHttpActionResult> GetInquiryConfig()
        {
            var useFilters = 0;

            return Ok(useFilters);
        }

        [Route("save")]
        [HttpPut]
        [ValidateAntiForgeryHeader]
        public async Task SaveInquiry(InquiryData data)
        {
        }

        [Route("states")]
        public async Task<IHttpActionResult> GetStates(bool getDescription)
        {
            var states = await _repository.GetStates(Language.Current, getDescription);

            return Ok(states);
        }

        /// <summary>
        /// The cart id is bound from the request body as a byte, so only values 0 to 255 can bind.
        /// </summary>
        [Route("addInquiry")]
        [HttpPost]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> AddInquiry([FromBody] byte cartId)
        {
            var identity = IdentityService.GetIdentity();
            var result = await _repository.AddInquiry(Language.Current, identity.CustomerId, identity.ContactId, cartId);
            // A PermissionDenied status becomes a 403 with the repository's content as body; any
            // other status returns 200 with that same content.
            if (result.Status == Data.Infrastructure.Generic.Const.GenericResponseStatus.PermissionDenied)
            {
                return Content(HttpStatusCode.Forbidden, result.ResponseContent);
            }
            return Ok(result.ResponseContent);
        }

        [Route("remove/{id:int}")]
        [HttpDelete]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> RemoveInquiry(int id)
        {
            var identity = IdentityService.GetIdentity();
            // Removal is scoped by customer id and inquiry id only.
            var result = await _repository.RemoveInquiry(identity.CustomerId, id);

            return Ok(result);
        }

        /// <summary>
        /// This action shares the name GetStates with the states route; their distinct routes and
        /// parameter lists keep the two apart.
        /// </summary>
        [Route("filterStates")]
        public async Task<IHttpActionResult> GetStates()
        {
            // Filter states are read by document type, so the inquiry type id selects the
            // inquiry-specific set.
            var states = await _documentFilterStateRepository.GetDocumentFilterStates(Data.Infrastructure.Documents.Const.Common.DocumentTypeId.Inquiry);
            return Ok(states);
        }
    }
}
