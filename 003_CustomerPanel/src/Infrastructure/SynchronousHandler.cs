using System;
using System.Threading;
using System.Web;

namespace CustomerPanel.Infrastructure
{
    /// <summary>
    /// Runs an asynchronous handler to its end on the request's thread. Under Mono's xsp4 the response of a request
    /// whose handler completes after BeginProcessRequest has returned is lost, so the start hands every asynchronous
    /// handler (MVC, Web API and the project's own) over to this one.
    /// </summary>
    public class SynchronousHandler : IHttpHandler
    {
        private readonly IHttpAsyncHandler _handler;

        public SynchronousHandler(IHttpAsyncHandler handler)
        {
            _handler = handler;
        }

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            using (var done = new ManualResetEvent(false))
            {
                var result = _handler.BeginProcessRequest(context, r => done.Set(), null);
                done.WaitOne();
                _handler.EndProcessRequest(result);
            }
        }
    }
}
