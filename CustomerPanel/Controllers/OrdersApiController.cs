/*
 * Exposes order lists, order details and order actions over Web API under api/Orders. Every action
 * except the two state lookups reads the caller's identity first and passes its customer id, and
 * usually its contact id, to the orders repository. Date filters arrive as strings and are parsed
 * before the repository call, and a missing text filter becomes an empty string. State-changing
 * actions are POST-only and carry the anti-forgery header check.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Infrastructure;

namespace CustomerPanel.Controllers
{
    [RoutePrefix("api/Orders")]
    public class OrdersApiController : ApiController
    {

        private readonly IOrdersRepository _repository;
        private readonly IDocumentFilterStateRepository _documentFilterStateRepository;

        public OrdersApiController(IOrdersRepository repository, IDocumentFilterStateRepository documentFilterStateRepository)
        {
            _repository = repository;
            _documentFilterStateRepository = documentFilterStateRepository;
        }

        /// <summary>
        /// Both list actions share the bare route; Web API picks this one when the query carries
        /// stateId, and it asks the repository for the order list filtered by that state.
        /// </summary>
        [Route]
        public async Task<IHttpActionResult> Get(string filter, int stateId, string dateFrom, string dateTo, int skip,
            int top, bool getFilter, bool updateFilter, bool controlDate)
        {
            var identity = Data.Security.IdentityService.GetIdentity();

            // DateTime.Parse uses the server's current culture and throws on a null or unparseable
            // value, so a missing dateFrom or dateTo fails the request instead of defaulting.
            var parsedDateFrom = DateTime.Parse(dateFrom);
            var parsedDateTo = DateTime.Parse(dateTo);

            // The repository receives a non-null filter here; an absent query value becomes empty.
            if (filter == null) filter = string.Empty;

            var orderList = await _repository.GetOrderList(Language.Current, identity.CustomerId, identity.ContactId,
                filter, stateId, parsedDateFrom, parsedDateTo, skip, top, getFilter, updateFilter, controlDate);
            return Ok(orderList);
        }

        /// <summary>
        /// Without stateId the request lands here and is served from the pending list, with the
        /// same date, paging and filter-state flags.
        /// </summary>
        [Route]
        public async Task<IHttpActionResult> Get(string filter, string dateFrom, string dateTo, int skip, int top,
            bool getFilter, bool updateFilter, bool controlDate)
        {
            var identity = Data.Security.IdentityService.GetIdentity();

            var parsedDateFrom = DateTime.Parse(dateFrom);
            var parsedDateTo = DateTime.Parse(dateTo);

            if (filter == null) filter = string.Empty;

            var orderList = await _repository.GetPendingList(Language.Current, identity.CustomerId, identity.ContactId,
                filter, parsedDateFrom, parsedDateTo, skip, top, getFilter, updateFilter, controlDate);
            return Ok(orderList);
        }

        [Route("{id:int}")]
        public async Task<IHttpActionResult> Get(int id)
        {
            var identity = Data.Security.IdentityService.GetIdentity();

            var orderDetails = await _repository.GetOrderDetails(Language.Current, identity.CustomerId,
                identity.ContactId, id);
            return Ok(orderDetails);
        }

        [Route("remove/{id:int}")]
        [HttpPost]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> RemoveOrder(int id)
        {
            var identity = Data.Security.IdentityService.GetIdentity();

            // Only the customer id is sent, not the contact id; the repository's boolean result
            // goes back with 200 whether or not the order was removed.
            var isRemoved = await _repository.RemoveOrder(identity.CustomerId, id);
            return Ok(isRemoved);
        }

        [Route("close/{id:int}")]
        [HttpPost]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> CloseOrder(int id)
        {
            var identity = Data.Security.IdentityService.GetIdentity();

            var isClosed = await _repository.CloseOrder(identity.CustomerId, id);
            return Ok(isClosed);
        }

        /// <summary>
        /// State-changing actions require the anti-forgery header and POST, as remove and close above.
        /// </summary>
        [Route("confirm/{id:int}")]
        [HttpPost]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> Confirm(int id)
        {
            var identity = Data.Security.IdentityService.GetIdentity();

            var email = await _repository.ConfirmOrder(Language.Current, identity.CustomerId, identity.ContactId, id);
            return Ok(email);
        }

        /// <summary>
        /// cartId is a byte read from the request body, so only values 0 to 255 bind.
        /// </summary>
        [Route("addOrder")]
        [HttpPost]
        [ValidateAntiForgeryHeader]
        public async Task<IHttpActionResult> AddOrder([FromBody] byte cartId)
        {
            var identity = Data.Security.IdentityService.GetIdentity();

            var result = await _repository.AddOrder(Language.Current, identity.CustomerId, identity.ContactId, cartId);

            switch (result.Status)
            {
                // Repository status is mapped to HTTP codes: Forbidden to 403, Changed to 406 with
                // the content so the client can show what changed, Error to 400 with its message.
                case Data.Infrastructure.Generic.Const.GenericResponseStatus.PermissionDenied:
                    return Content(HttpStatusCode.Forbidden, result.ResponseContent);

                case Data.Infrastructure.Generic.Const.GenericResponseStatus.ExceededStockLevelError:
                    return Content(HttpStatusCode.NotAcceptable, result.ResponseContent);

                case Data.Infrastructure.Generic.Const.GenericResponseStatus.Error:
                    return Content(HttpStatusCode.BadRequest, result.ResponseContent);

                // Every other status, success included, returns 200 with the response content.
                default:
                    return Ok(result.ResponseContent);
            }
        }

        [Route("states")]
        public async Task<IHttpActionResult> GetStates(bool getDescription)
        {
            // This lookup needs no identity; getDescription is forwarded unchanged with the
            // current language.
            var result = await _repository.GetStates(Language.Current, getDescription);
            return Ok(result);
        }

        [Route("filterStates")]
        public async Task<IHttpActionResult> GetStates()
        {
            // Filter states come from the shared filter-state repository keyed by the order
            // document type; the payments controller asks the same repository with its own type.
            var result =
                await
                    _documentFilterStateRepository.GetDocumentFilterStates(Data.Infrastructure.Documents.Const.Common
                        .DocumentTypeId.Order);
            return Ok(result);
        }
    }
}
