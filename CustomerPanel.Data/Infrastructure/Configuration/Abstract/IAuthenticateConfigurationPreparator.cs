/*
 * Supplies the login configuration: whether confirmation is required and which resource key
 * belongs to it.
 */
namespace CustomerPanel.Data.Infrastructure.Configuration.Abstract
{
    using CustomerPanel.Data.Infrastructure.Configuration.Response.Abstract;

    public interface IAuthenticateConfigurationPreparator
    {
        IGetAuthenticateConfigurationResponse GetAuthenticateConfiguration();
    }
}
