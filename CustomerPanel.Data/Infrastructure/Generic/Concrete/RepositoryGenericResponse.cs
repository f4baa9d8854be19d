/*
 * Pairs a status with a payload typed as object. Readers must cast ResponseContent to whatever
 * type the producer stored in it.
 */
using CustomerPanel.Data.Infrastructure.Generic.Const;

namespace CustomerPanel.Data.Infrastructure.Generic.Concrete
{
    public class RepositoryGenericResponse
    {
        public RepositoryGenericResponse(GenericResponseStatus status, object responseContent)
        {
            Status = status;
            ResponseContent = responseContent;
        }

        public GenericResponseStatus Status { get; }
        public object ResponseContent { get; }
    }
}
