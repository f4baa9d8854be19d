/*
 * Exposes quote endpoints under api/Quotes for the signed-in customer contact: listing and
 * filtering quotes, reading one quote's details, quote states, rejection reasons and filter
 * states, and posting a state change. Most actions take the current language, and the list, detail
 * and save actions also take the caller's customer id from the identity service, the first two
 * with the contact id as well. Each action passes these with request values to one of two injected
 * repositories and wraps the awaited result in an HTTP response. The controller holds no state
 * beyond the repositories given to its constructor.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.Infrastructure;
using CustomerPanel.Models;

namespace CustomerPanel.Controllers
{
    [RoutePrefix("api/Quotes")]
    public class QuotesApiController : ApiController
    {
        private readonly IQuotesRepository _repository;
        private readonly IDocumentFilterStateRepository _documentFilterStateRepository;
        
        public QuotesApiController(
            IQuotesRepository repository,
            IDocumentFilterStateRepository documentFilterStateRepository)
        {
            _repository = repository;
            _documentFilterStateRepository = documentFilterStateRepository;
        }

        [Route("")]
        public async System.Threading.Tasks.Task<IHttpActionResult> Get(string filter, int stateId, bool valid, string dateFrom, string dateTo, int skip, int top, bool getFilter, bool updateFilter, bool controlDate)
        {
            var identity = IdentityService.GetIdentity();
            // DateTime.Parse throws on null or unparseable text, so dateFrom and dateTo must both
            // be sent in a form the current culture can read.
            var dateFromDate = DateTime.Parse(dateFrom);
            var dateToDate = DateTime.Parse(dateTo);

            // A missing filter query value becomes an empty string before it reaches the
            // repository.
            if (filter == null)
                filter = string.Empty;

            var result = await
                _repository.GetQuoteList(Language.Current, identity.CustomerId, identity.ContactId, filter, stateId, valid, dateFromDate, dateToDate, skip, top, getFilter, updateFilter, controlDate);

            return Ok(result);
        }
        

        /// <summary>
        /// The int constraint matches only numeric segments, so literal routes such as "states"
        /// reach their own actions instead of this one.
        /// </summary>
        [Route("{id:int}")]
        public async System.Threading.Tasks.Task<IHttpActionResult> Get(int id)
        {
            var identity = IdentityService.GetIdentity();
            var details = await _repository.GetQuoteDetails(Language.Current, identity.CustomerId, identity.ContactId, id);

            return Ok(details);
        }

        [Route("states")]
        public async System.Threading.Tasks.Task<IHttpActionResult> GetStates(bool getDescription)
        {
            var states = await _repository.GetStates(Language.Current, getDescription);
            return Ok(states);
        }

        [Route("reasonForRejection")]
        public async System.Threading.Tasks.Task<IHttpActionResult> GetrReasonsForRejection()
        {
            var reasons = await _repository.GetDictionaryCategory(Language.Current);
            return Ok(reasons);
        }

        /// <summary>
        /// The anti-forgery header check runs before the quote state is changed.
        /// </summary>
        [Route("saveChanges")]
        [ValidateAntiForgeryHeader]
        [HttpPost]
        public async System.Threading.Tasks.Task<IHttpActionResult> UpdateQuoteState([FromBody]PageParameters data)
        {
            var identity = IdentityService.GetIdentity();

            var saved = await _repository.UpdateQuoteState(identity.CustomerId, data.DocumentId, data.SourceNumber,
                data.StateId, data.ReasonForRejectionId);

            // A false result from the repository answers 409 Conflict; true answers 200 with no
            // body.
            return saved ? Ok() : Conflict();
        }

        [Route("filterStates")]
        public async System.Threading.Tasks.Task<IHttpActionResult> GetFilterStates()
        {
            // Filter states are requested for the quote document type only.
            var states = await _documentFilterStateRepository.GetDocumentFilterStates(CustomerPanel.Data.Infrastructure.Documents.Const.Common.DocumentTypeId.Quote);
            return Ok(states);
        }
    }   
}
