/*
 * Builds MVC routes in a fixed order. The .axd resource handlers are ignored first, then each
 * controller found in this assembly gets a "Name/{action}" route. A catch-all route is added last
 * and sends any other path to Index/Index.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using System.Web.Routing;

namespace CustomerPanel
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // Routes match in registration order, so the discovered controller routes must come
            // before the catch-all, or it would take every request.
            DiscoverAndRegisterPaths(routes);

            routes.MapRoute(
                name: "Default",
                url: "{*url}",
                defaults: new { controller = "Index", action = "Index", id = UrlParameter.Optional }
            );
        }

        /// <summary>
        /// Discover all the controllers and register their routes
        /// NOTE: It assumes the controllers are in the executing assembly and ends with 'Controller'
        /// </summary>
        /// <param name="routes"></param>
        private static void DiscoverAndRegisterPaths(RouteCollection routes)
        {
            // Each route gets a "{Name}Path" route name, a "{Name}/{action}" URL and a default
            // action of Index. For example, OrdersController gives OrdersPath, "Orders/{action}".
            var definitions = Assembly.GetExecutingAssembly().GetTypes()
                .Where(t => typeof(Controller).IsAssignableFrom(t)) // filter controllers
                .Select(t => // map controller types to our definition
                {
                    var controllerName = GetControllerName(t.Name);

                    var pathName = string.Format("{0}Path", controllerName);
                    var url = string.Format("{0}/{{action}}", controllerName);
                    var defaults = new { controller = controllerName, action = "Index" };

                    return new { PathName = pathName, Url = url, Defaults = defaults };
                });

            foreach (var definition in definitions)
                routes.MapRoute(definition.PathName, definition.Url, definition.Defaults);
        }

        private static string GetControllerName(string typeName)
        {
            // The name is cut at the last "Controller", so "MyControllerBase" gives "My". A name
            // that is just "Controller" (index 0) or one without that text (index -1) is kept
            // whole.
            var indexOf = typeName.LastIndexOf("Controller");

            return indexOf > 0 ? typeName.Substring(0, indexOf) : typeName;
        }
    }
}
