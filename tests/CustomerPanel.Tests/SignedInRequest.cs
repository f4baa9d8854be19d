using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Web;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Security;

namespace CustomerPanel.Tests
{
    /// <summary>A request of this thread signed in as contact 1 (JAN) of a customer, the identity filled as sign-in
    /// fills it, for repository code that reads the identity; no active languages are loaded.</summary>
    internal static class SignedInRequest
    {
        public static CpIdentity Start(int customerId = 1, int groupId = 1)
        {
            var identity = (CpIdentity)FormatterServices.GetUninitializedObject(typeof(CpIdentity));
            identity.Identity = new GenericIdentity("DEMO|JAN", "Forms");
            identity.CustomerId = customerId;
            identity.ContactId = 1;
            identity.CustomerGroupId = groupId;
            // Under Mono a request's context reads the settings as a web application's: give it the test folder.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".hostingVirtualPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()))
            {
                User = new CpPrincipal(identity)
            };
            ActiveLanguagesHolder.SetActiveLanguages(null);
            return identity;
        }
    }
}
