/*
 * Carries the yes-or-no answer of a login confirmation requirement check.
 */
namespace CustomerPanel.Data.Infrastructure.Authentication.Response.Abstract
{
    public interface ICheckIsLoginConfirmationRequiredResponse
    {
        bool IsRequired { get; }
    }
}
