/*
 * Sends each Web API exception to the shared Logger and then to the login errors repository,
 * together with the caller's user code and controller name, the request URL, the host and the user
 * agent, before passing control to the base ExceptionLogger.
 */
namespace CustomerPanel.Infrastructure
{
    using CustomerPanel.Data.Helpers;
    using CustomerPanel.Data.Repositories.Interfaces;
    using CustomerPanel.Data.Security;

    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Http.ExceptionHandling;

    public class ApiLogger : ExceptionLogger
    {
        private readonly ILoginErrorsRepository _errorsRepository;

        public ApiLogger(ILoginErrorsRepository errorsRepository)
        {
            _errorsRepository = errorsRepository;
        }

        /// <summary>
        /// Writes to the general log first, then to the error repository.
        /// </summary>
        public override Task LogAsync(ExceptionLoggerContext context, CancellationToken cancellationToken)
        {
            var exception = context.Exception;
            Logger.Log(exception, true);
            // The identity name is expected as "userCode|controllerName"; without an identity, or
            // without '|', the missing parts are empty.
            var nameSplit = (IdentityService.GetIdentity()?.Name ?? string.Empty).Split('|');
            var request = context.Request;
            var headers = request.Headers;
            // Only a name that contains '|' supplies a controller: "AB12|Orders" gives controller
            // "Orders", while "AB12" gives an empty controller.
            var controllerName = nameSplit.Length > 1 ? nameSplit[1] : string.Empty;
            // Split always returns at least one element, so index 0 is never out of range, even
            // for an empty name.
            var userCode = nameSplit[0];
            // The timestamp is the server's local time from DateTime.Now.
            _errorsRepository.LogError(
                                       controllerName,
                                       userCode,
                                       exception.GetInnermostMessage(),
                                       exception.StackTrace,
                                       request.RequestUri.ToString(),
                                       DateTime.Now,
                                       headers.Host,
                                       headers.UserAgent.ToString());

            return base.LogAsync(context, cancellationToken);
        }
    }
}
