/*
 * Reads the global configuration from the injected provider and turns it into an
 * authentication-configuration response. When the IsLoginConfirmationRequired entry parses as
 * false, the response says no confirmation is needed. Otherwise the response carries the
 * LoginConfirmationResourceKey value as text.
 */
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Response.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Response.Concrete;

namespace CustomerPanel.Data.Infrastructure.Configuration.Concrete
{
    public class AuthenticateConfigurationPreparator : IAuthenticateConfigurationPreparator
    {
        private readonly IConfigurationProvider _configurationProvider;

        public AuthenticateConfigurationPreparator(IConfigurationProvider configurationProvider)
        {
            _configurationProvider = configurationProvider;
        }

        public IGetAuthenticateConfigurationResponse GetAuthenticateConfiguration()
        {
            var globalConfiguration = _configurationProvider.GetGlobalConfiguration();

            // bool.Parse accepts only "True" or "False", ignoring case and surrounding whitespace,
            // and throws FormatException on any other text.
            if (!bool.Parse(globalConfiguration["IsLoginConfirmationRequired"].ToString()))
            {
                return new GetAuthenticateConfigurationResponse();
            }

            return new GetAuthenticateConfigurationResponse(
                    globalConfiguration["LoginConfirmationResourceKey"].ToString()
            );
        }
    }
}
