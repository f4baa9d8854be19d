/*
 * Decides, for a given application language, whether a login must be confirmed, and returns the
 * answer in a response with a single IsRequired flag.
 */
namespace CustomerPanel.Data.Infrastructure.Authentication.Abstract
{
    using CustomerPanel.Data.Infrastructure.Authentication.Response.Abstract;
    using CustomerPanel.Data.Infrastructure.Languages.Const;

    public interface IIsLoginConfirmationRequiredChecker
    {
        ICheckIsLoginConfirmationRequiredResponse CheckIsLoginConfirmationRequired(
            ApplicationLanguage applicationLanguage);
    }
}
