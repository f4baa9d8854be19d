/*
 * Immutable result telling whether login confirmation is required. The constructor chosen sets the
 * flag, so a resource key is present only when the flag is true.
 */
using CustomerPanel.Data.Infrastructure.Configuration.Response.Abstract;

namespace CustomerPanel.Data.Infrastructure.Configuration.Response.Concrete
{
    internal class GetAuthenticateConfigurationResponse : IGetAuthenticateConfigurationResponse
    {
        public GetAuthenticateConfigurationResponse()
        {
            IsLoginConfirmationRequired = false;
        }

        public GetAuthenticateConfigurationResponse(string resourceKey)
        {
            IsLoginConfirmationRequired = true;
            LoginConfirmationResourceKey = resourceKey;
        }

        public bool IsLoginConfirmationRequired { get; }
        /// <summary>
        /// Stays null when the parameterless constructor is used.
        /// </summary>
        public string LoginConfirmationResourceKey { get; }
    }
}
