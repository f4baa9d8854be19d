/*
 * Reports a password check. The parameterless constructor means no password exists and the counter
 * has not overflowed. The other constructor always marks the password as existing and takes the
 * overflow flag.
 */
namespace CustomerPanel.Data.Infrastructure.Authentication.Response.Concrete
{
    using Abstract;

    public class CheckPasswordExistsAndCounterIsOverflowResponse : ICheckPasswordExistsAndCounterIsOverflowResponse
    {
        public CheckPasswordExistsAndCounterIsOverflowResponse()
        {
            PasswordExists = false;
            CounterIsOverFlow = false;
        }

        public CheckPasswordExistsAndCounterIsOverflowResponse(bool counterIsOverFlow)
        {
            PasswordExists = true;
            CounterIsOverFlow = counterIsOverFlow;
        }

        public bool PasswordExists { get; }

        public bool CounterIsOverFlow { get; }
    }
}
