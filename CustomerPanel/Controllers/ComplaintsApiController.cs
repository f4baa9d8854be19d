/*
 * Exposes complaints over Web API under api/Complaints: filtered list queries, details, state and
 * category lookups, the purchase documents a complaint can be raised against, and creation of a
 * new complaint. Each action is a thin pass-through. It reads the caller's identity where needed,
 * turns string dates into DateTime and replaces a null filter with an empty string. It then hands
 * these values, with Language.Current, to the injected complaints repository and wraps the result
 * in Ok. Filter-state lookups go to a separate document filter state repository, keyed by the
 * complaint document type.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.Infrastructure;
using CustomerPanel.Models;

namespace CustomerPanel.Controllers
{
    [RoutePrefix("api/Complaints")]
    public class ComplaintsApiController : ApiController
    {
        /// <summary>
        /// Serves every action except filterStates, for both reads and the add.
        /// </summary>
        private readonly IComplaintsRepository _repository;
        private readonly IDocumentFilterStateRepository _documentFilterStateRepository;
        
        public ComplaintsApiController(IComplaintsRepository repository, IDocumentFilterStateRepository documentFilterStateRepository)
        {
            _repository = repository;
            _documentFilterStateRepository = documentFilterStateRepository;
        }
        /// <summary>
        /// Three Get overloads share this bare route, so Web API picks one by the query-string
        /// parameter names a request carries. Renaming a parameter changes which requests reach
        /// which overload.
        /// </summary>
        [Route]
        public async Task<IHttpActionResult> Get(string filter, short stateId, string dateFrom, string dateTo, int skip, int top, bool getFilter, bool updateFilter, bool controlDate)
        {
            var identity = IdentityService.GetIdentity();
            // DateTime.Parse uses the server culture and throws on a null or unreadable string, so
            // both dates must be sent in a parseable form.
            var from = DateTime.Parse(dateFrom);
            var to = DateTime.Parse(dateTo);
 
            // Guarantees the repository never receives a null filter.
            if (filter == null)
                filter = string.Empty;

            var result = await _repository.GetComplaintList(Language.Current, identity.CustomerId, identity.ContactId, filter, stateId, from, to,
                 skip, top, getFilter, updateFilter, controlDate);
 
            return Ok(result);
        }
        [Route]
        public async Task<IHttpActionResult> Get(string filter, int? documentId, string dateFrom, string dateTo, int skip, int top)
        {
            var identity = IdentityService.GetIdentity();
            var from = DateTime.Parse(dateFrom);
            var to = DateTime.Parse(dateTo);

            if (filter == null)
                filter = string.Empty;

            var result = await _repository.GetArticlesComplaintList(Language.Current, identity.CustomerId,
                filter, documentId, from, to, skip, top);

            return Ok(result);
        }

        [Route]
        public async Task<IHttpActionResult> Get(string itemsComplaint)
        {
            var identity = IdentityService.GetIdentity();
            // itemsComplaint arrives as one string, and Helper.CreateItemsComplaintList turns it
            // into the item list the repository expects.
            var items = Helper.CreateItemsComplaintList(itemsComplaint);
            var result = await _repository.GetItemsComplaint(Language.Current, identity.CustomerId, identity.ContactId, items);
            return Ok(result);
        }

        [Route("{id:int}")]
        public async Task<IHttpActionResult> Get(int id)
        {
            var identity = IdentityService.GetIdentity();
 
            var result = await _repository.GetComplaintDetails(Language.Current, identity.CustomerId, identity.ContactId, id);
 
            return Ok(result);
        }

        [Route("states/{id:int}")]
        public async Task<IHttpActionResult> GetStates(int id)
        {
            // Not tied to the caller: only the language and the route id reach the repository.
            var result = await _repository.GetStates(Language.Current, id);

            return Ok(result);
        }

        [Route("purchaseDocuments")]
        public async Task<IHttpActionResult> GetPurchaseDocuments(string filter, string dateFrom, string dateTo)
        {
            var identity = IdentityService.GetIdentity();
            var from = DateTime.Parse(dateFrom);
            var to = DateTime.Parse(dateTo);

            if (filter == null)
                filter = string.Empty;

            var result = await _repository.GetPurchaseDocuments(Language.Current, identity.CustomerId, filter, from, to);
            return Ok(result);
        }

        [Route("requests")]
        public async Task<IHttpActionResult> GetRequests()
        {
            var result = await _repository.GetDictionaryCategory(Language.Current);

            return Ok(result);
        }

        [Route("addComplaint")]
        [HttpPut, ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> AddComplaint(ComplaintParameters data)
        {
            var identity = IdentityService.GetIdentity();
            // The PUT body binds to ComplaintParameters and each field is forwarded separately.
            // Customer and contact come from the identity, not from the body.
            var result = await _repository.AddComplaint(identity.CustomerId, identity.ContactId, data.SourceNumber, data.Description, data.SourceDocumentTypeId, data.SourceDocumentId, data.SourceDocumentNo, data.Quantity, data.Reason, data.Request, data.AdditionalInformation, data.ArticleId);

            return Ok(result);
        }
        #region filter states

        [Route("filterStates")]
        public async Task<IHttpActionResult> GetStates()
        {
            // Distinct from states/{id}: returns filter states for the complaint document type,
            // the same lookup DeliveryApiController makes with its own type id.
            var result = await _documentFilterStateRepository.GetDocumentFilterStates(Data.Infrastructure.Documents.Const.Common.DocumentTypeId.Complaint);

            return Ok(result);
        }

        #endregion
    }
}
