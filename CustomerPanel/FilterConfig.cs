/*
 * Adds three global MVC filters: error handling, authorization for every action that is not marked
 * for anonymous access, and a logger built on the login errors repository from the Web API
 * resolver.
 */
using System.Web.Mvc;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Infrastructure;

namespace CustomerPanel
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
            filters.Add(new AuthorizeAttribute());

            var logger = System.Web.Http.GlobalConfiguration.Configuration.DependencyResolver.GetService(typeof(ILoginErrorsRepository)) as ILoginErrorsRepository;
            filters.Add(new MvcLogger(logger));
        }
    }
}
