using System;
using System.Reflection;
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
        /// <summary>
        /// Mono's HttpContext.EndTimeoutPossible: outside that period Response.End completes the request, as it does in an
        /// asynchronous handler under IIS, instead of aborting the thread (the handler's own catch would then write after
        /// the end of the response, and a kept-alive connection would read those bytes as the next answer).
        /// </summary>
        private static readonly MethodInfo EndTimeoutPossible = typeof(HttpContext).GetMethod("EndTimeoutPossible", BindingFlags.Instance | BindingFlags.NonPublic);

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
            EndTimeoutPossible?.Invoke(context, null);
            using (var done = new ManualResetEvent(false))
            {
                var result = _handler.BeginProcessRequest(context, r => done.Set(), null);
                done.WaitOne();
                _handler.EndProcessRequest(result);
            }
        }
    }
}
