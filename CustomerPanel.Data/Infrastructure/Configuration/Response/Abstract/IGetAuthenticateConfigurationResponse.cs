/*
 * Holds the login configuration: a confirmation-required flag and its resource key.
 */
namespace CustomerPanel.Data.Infrastructure.Configuration.Response.Abstract
{
    public interface IGetAuthenticateConfigurationResponse
    {
        bool IsLoginConfirmationRequired { get; }
        string LoginConfirmationResourceKey { get; }
    }
}
