/*
 * Reports two flags: whether a password exists and whether the related counter has overflowed.
 */
namespace CustomerPanel.Data.Infrastructure.Authentication.Response.Abstract
{
    public interface ICheckPasswordExistsAndCounterIsOverflowResponse
    {
        bool PasswordExists { get; }
        bool CounterIsOverFlow { get; }
    }
}
