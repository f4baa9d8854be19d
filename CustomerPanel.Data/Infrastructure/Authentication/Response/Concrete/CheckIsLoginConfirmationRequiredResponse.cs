/*
 * Wraps the single flag saying whether login confirmation is required; it is set in the
 * constructor and cannot change afterwards.
 */
namespace CustomerPanel.Data.Infrastructure.Authentication.Response.Concrete
{
    using Abstract;

    internal class CheckIsLoginConfirmationRequiredResponse : ICheckIsLoginConfirmationRequiredResponse
    {
        public CheckIsLoginConfirmationRequiredResponse(bool isRequired)
        {
            IsRequired = isRequired;
        }

        public bool IsRequired { get; }
    }
}
