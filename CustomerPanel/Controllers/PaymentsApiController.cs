/*
 * Exposes payment lists, payment details, the customer's payment currencies and the payment filter
 * states under api/Payments. Each action except the filter-state lookup reads the caller's
 * identity and passes its customer id to the payments repository; list and detail calls also pass
 * the contact id and the current language.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;

using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Infrastructure;

namespace CustomerPanel.Controllers
{
    [RoutePrefix("api/Payments")]
    public class PaymentsApiController : ApiController
    {

        private readonly IPaymentsRepository _repository;
        private readonly IDocumentFilterStateRepository _documentFilterStateRepository;

        public PaymentsApiController(IPaymentsRepository repository,
            IDocumentFilterStateRepository documentFilterStateRepository)
        {
            _repository = repository;
            _documentFilterStateRepository = documentFilterStateRepository;
        }

        [Route]
        public async Task<IHttpActionResult> Get(string filter, short currencyId, string currencyName, short stateId,
            short paymentTypeId, string dateFrom, string dateTo, int skip, int top, bool getFilter, bool updateFilter, bool controlDate)
        {
            var identity = Data.Security.IdentityService.GetIdentity();

            // Parsing is culture-dependent and throws on missing or malformed dates, failing the
            // request.
            var parsedDateFrom = DateTime.Parse(dateFrom);
            var parsedDateTo = DateTime.Parse(dateTo);
            // Currency id and name travel as separate query values and are merged into one IdText
            // for the repository.
            var currency = new IdText { Id = currencyId, Text = currencyName };

            if (filter == null) filter = string.Empty;

            var paymentList = await _repository.GetPaymentList(Language.Current, identity.CustomerId,
                identity.ContactId, filter, currency, stateId, paymentTypeId, parsedDateFrom, parsedDateTo, skip, top, getFilter, updateFilter, controlDate);
            return Ok(paymentList);
        }

        [Route("{id:int}/{type:int}")]
        public async Task<IHttpActionResult> Get(int id, int type)
        {
            var identity = Data.Security.IdentityService.GetIdentity();

            // Note the order: the route takes id then type, but the repository receives type
            // before id.
            var paymentDetails = await _repository.GetPaymentDetails(Language.Current, identity.CustomerId,
                identity.ContactId, type, id);
            return Ok(paymentDetails);
        }

        [Route("paymentCurrency")]
        public async Task<IHttpActionResult> GetPaymentCurrency()
        {
            var identity = Data.Security.IdentityService.GetIdentity();

            // Currencies are looked up by customer id only.
            var result = await _repository.GetPaymentCurrency(identity.CustomerId);
            return Ok(result);
        }

        [Route("filterStates")]
        public async Task<IHttpActionResult> GetStates()
        {
            // Same lookup as the orders controller, keyed by the payment document type.
            var result =
                await
                    _documentFilterStateRepository.GetDocumentFilterStates(Data.Infrastructure.Documents.Const.Common
                        .DocumentTypeId.Payment);
            return Ok(result);
        }
    }
}
