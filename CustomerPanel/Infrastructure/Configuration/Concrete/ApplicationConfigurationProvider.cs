/*
 * Reads the allowed number of incorrect logins from the application settings as an integer. It
 * throws instead of returning a default when the setting is missing or not numeric.
 */
namespace CustomerPanel.Infrastructure.Configuration.Concrete
{
    using System;
    using System.Configuration;

    using CustomerPanel.Infrastructure.Configuration.Abstract;

    public class ApplicationConfigurationProvider : IApplicationConfigurationProvider
    {
        private static string _numberOfAcceptableIncorrectLoginConfigurationKey = "NumberOfAcceptableIncorrectLogin";

        public int GetNumberOfAcceptableIncorrectLogin()
        {
            var value = 0;
            // A missing key yields null, and TryParse fails on null, so an absent setting and a
            // non-integer value such as "abc" both take this branch.
            if (!int.TryParse(ConfigurationManager.AppSettings[_numberOfAcceptableIncorrectLoginConfigurationKey], out value))
            {
                throw new Exception(string.Format("There is no configuration value under \"{0}\" key!", _numberOfAcceptableIncorrectLoginConfigurationKey));
            }

            return value;
        }
    }
}
