/*
 * Adapts a Simple Injector container to Web API's dependency resolver. Single and multiple
 * resolutions both go through the container's IServiceProvider. BeginScope returns the same object
 * and Dispose does nothing, so Web API's per-request scope disposal never disposes the shared
 * container.
 */
namespace CustomerPanel.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Web.Http.Dependencies;

    using SimpleInjector;

    public sealed class SimpleInjectorDependencyResolver : IDependencyResolver
    {
        private readonly Container _container;

        public SimpleInjectorDependencyResolver(Container container)
        {
            _container = container;
        }

        [DebuggerStepThrough]
        public IDependencyScope BeginScope()
        {
            // No child scope is created: every request resolves against the root container.
            return this;
        }

        [DebuggerStepThrough]
        public object GetService(Type serviceType)
        {
            return ((IServiceProvider)_container).GetService(serviceType);
        }

        [DebuggerStepThrough]
        public IEnumerable<object> GetServices(Type serviceType)
        {
            // Collections are requested as IEnumerable<T> from the container.
            return GetAllInstancesImplementation(serviceType);
        }

        [DebuggerStepThrough]
        public void Dispose()
        {
        }

        private IEnumerable<object> GetAllInstancesImplementation(Type service)
        {
            IServiceProvider provider = _container;
            var enumarableType = typeof(IEnumerable<>).MakeGenericType(service);
            var result = (IEnumerable<object>)provider.GetService(enumarableType);
            // A null from the provider is turned into an empty sequence, so callers never get null
            // for GetServices.
            return result ?? Enumerable.Empty<object>();
        }
    }
}
