// Stand-in for the ERP Altum API (namespaces Comarch.B2.Common*): the service locator, the entity factory and the
// printable-entity marker that the panel uses.
using System;
using System.Collections.Generic;

namespace Comarch.B2.Common
{
    /// <summary>
    /// Hands out the ERP services. A service is registered once with Register and returned by GetService.
    /// </summary>
    public static class Locator
    {
        private static readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

        public static void Register<T>(T service)
        {
            lock (Services)
            {
                Services[typeof(T)] = service;
            }
        }

        public static T GetService<T>()
        {
            lock (Services)
            {
                object service;
                if (Services.TryGetValue(typeof(T), out service))
                {
                    return (T)service;
                }
            }

            throw new InvalidOperationException("No service registered for " + typeof(T).FullName);
        }
    }

    /// <summary>
    /// Creates new, empty entities.
    /// </summary>
    public static class ObjectFactory
    {
        public static T CreateEntity<T>() where T : new()
        {
            return new T();
        }
    }
}

namespace Comarch.B2.Common.Reporting
{
    /// <summary>
    /// An entity (a document) that can be printed.
    /// </summary>
    public interface IPrintableEntity
    {
    }
}
