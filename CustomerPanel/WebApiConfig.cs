/*
 * Sets up Web API with attribute routes and a default "api/{controller}/{id}" route, and makes
 * JSON the only output format with camel-cased names. It adds authorization and localization
 * filters to every API call, plus an exception logger built on the login errors repository.
 */
using System.Net.Http.Formatting;
using System.Web.Http;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Infrastructure;
using CustomerPanel.Resources;
using Newtonsoft.Json.Serialization;

namespace CustomerPanel
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API routes
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            // With the XML formatter removed, clients asking for XML still get JSON.
            config.Formatters.Remove(config.Formatters.XmlFormatter);

            GlobalConfiguration.Configuration.Formatters.JsonFormatter.SerializerSettings.ContractResolver =
                new CamelCasePropertyNamesContractResolver();

            config.Filters.Add(new AuthorizeAttribute());
            config.Filters.Add(new LocalizationAttribute());

            var logger = GlobalConfiguration.Configuration.DependencyResolver.GetService(typeof(ILoginErrorsRepository))
                as ILoginErrorsRepository;
            // Services.Add registers this logger next to any existing exception loggers rather
            // than replacing them.
            config.Services.Add(typeof(System.Web.Http.ExceptionHandling.IExceptionLogger), new ApiLogger(logger));
        }
    }
}
