/*
 * Decides whether login needs a confirmation step. It reads the IsLoginConfirmationRequired entry
 * from the global configuration and wraps the answer in a response object.
 */
namespace CustomerPanel.Data.Infrastructure.Authentication.Concrete
{
    using System;
    using Configuration.Abstract;
    using Configuration.Concrete;
    using Helpers;
    using Languages.Const;

    public class IsLoginConfirmationRequiredChecker : Abstract.IIsLoginConfirmationRequiredChecker
    {
        private readonly IConfigurationProvider _configurationProvider;
        public IsLoginConfirmationRequiredChecker(IConfigurationProvider configurationProvider)
        {
            _configurationProvider = configurationProvider;
        }

        public Response.Abstract.ICheckIsLoginConfirmationRequiredResponse CheckIsLoginConfirmationRequired(ApplicationLanguage appLanguage)
        {
            bool isRequired = false;

            try
            {
                // bool.Parse accepts "true" or "false" in any letter case. Any exception while
                // reading or parsing the entry, for example from a value of "1", is logged and
                // leaves the result false.
                isRequired = bool.Parse(ConfigurationHolder.GetGlobalConfiguration()["IsLoginConfirmationRequired"].ToString());
            }
            catch (Exception e)
            {
                Logger.Log(e, true);
            }

            return new Response.Concrete.CheckIsLoginConfirmationRequiredResponse(isRequired);
        }
    }
}
