using System;
using System.Configuration;
using System.Web;
using System.Web.Mvc;

namespace CustomerPanel.Infrastructure
{
    /// <summary>
    /// HTTPS enforcement that can be switched off; it redirects permanently to port 443.
    /// </summary>
    public class RequireSslAttribute : RequireHttpsAttribute
    {
        public bool RequireSsl { get; set; }

        /// <summary>
        /// Constructs an RequireSslAttribute with the Require SSL set to false
        /// </summary>
        public RequireSslAttribute()
        {
            RequireSsl = false;
        }

        /// <summary>
        /// Constructs an RequireSslAttribute with the Require SSL set to the given value
        /// </summary>
        /// <param name="requireSsl">Require SSL?</param>
        public RequireSslAttribute(bool requireSsl)
        {
            RequireSsl = requireSsl;
        }

        /// <summary>
        /// Constructs an RequireSslAttribute with the Require SSL property set to the results of
        /// a static Method
        /// </summary>
        /// <param name="type">Type with the static Method</param>
        /// <param name="method">Name of the static Method to invoke. Method has to accept no
        /// parameters and return a boolean value (true or false)
        /// </param>
        public RequireSslAttribute(System.Type type, string method)
        {
            // Throws if the method is not public static, or does not return a bool, because mi is
            // then null or the cast fails; the error surfaces when the attribute is constructed.
            System.Reflection.MethodInfo mi = type.GetMethod(method, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public);
            RequireSsl = (bool)mi.Invoke(type, null);
        }

        /// <summary>
        /// Constructs an RequireSSLatribute with the Require SSL property set to the
        /// value pulled from an AppSettings key
        /// </summary>
        /// <param name="appSettingsKey">AppSettings Key</param>
        public RequireSslAttribute(string appSettingsKey)
        {
            // Only "true" or "1", in any case, turns SSL on; a missing key, an empty value or any
            // other text leaves it off.
            string val = ConfigurationManager.AppSettings[appSettingsKey];
            RequireSsl = false;
            if (!string.IsNullOrEmpty(val))
            {
                val = val.ToLower();
                if (val == "true" || val == "1")
                {
                    RequireSsl = true;
                }
            }
        }

        /// <summary>
        /// Cancel the insecure request if RequireSsl is true
        /// </summary>
        /// <param name="filterContext">Filter Context</param>
        public override void OnAuthorization(AuthorizationContext filterContext)
        {
            // when RequireSsl is false, do nothing, which should enable you to override settings in your child controllers and actions
            if (filterContext != null && RequireSsl && !filterContext.HttpContext.Request.IsSecureConnection)
            {
                this.HandleNonHttpsRequest(filterContext);
            }
        }

        /// <summary>
        /// The redirect logic
        /// </summary>
        /// <param name="filterContext">Filter Context</param>
        protected override void HandleNonHttpsRequest(AuthorizationContext filterContext)
        {
            HttpRequestBase req = filterContext.HttpContext.Request;
            HttpResponseBase res = filterContext.HttpContext.Response;
            UriBuilder builder = new UriBuilder(req.Url);
            builder.Scheme = Uri.UriSchemeHttps;
            builder.Port = 443;
            res.RedirectPermanent(builder.Uri.ToString());
        }
    }
}
