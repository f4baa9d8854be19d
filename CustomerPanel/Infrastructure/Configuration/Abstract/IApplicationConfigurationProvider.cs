/*
 * Supplies the configured number of acceptable incorrect logins as an integer.
 */
namespace CustomerPanel.Infrastructure.Configuration.Abstract
{
    public interface IApplicationConfigurationProvider
    {
        int GetNumberOfAcceptableIncorrectLogin();
    }
}
