/*
 * Base class for Razor views that gives them localized texts. The first call to L or
 * GetJsonResources loads the resources of ResourcesGroups through ResourcesManager, and later
 * calls reuse that dictionary.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Web.Mvc;

namespace CustomerPanel.Infrastructure
{
    public abstract class CpWebViewPageBase<TModel> : WebViewPage<TModel>
    {
        private byte[] _resourceGroups = new byte[] { (byte)XsId.Shared, (byte)XsId.Services, (byte)XsId.Category };

        public IDictionary<string, string> Resources;

        /// <summary>
        /// Setting the groups after the first lookup has no effect, because Resources is loaded
        /// only while it is null.
        /// </summary>
        public byte[] ResourcesGroups
        {
            get
            {
                return _resourceGroups;
            }

            set
            {
                _resourceGroups = value;
            }
        }

        private void LoadResources(byte[] groups)
        {
            Resources = ResourcesManager.GetResources(groups);
        }

        public string L(string key)
        {
            if (Resources == null)
            {
                LoadResources(ResourcesGroups);
            }

            return Resources.Get(key);
        }

        public string GetJsonResources()
        {
            if (Resources == null)
            {
                LoadResources(ResourcesGroups);
            }

            var settings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
            // The camel-case resolver also lowers the first letter of dictionary keys, so a key
            // "FieldRequired" appears as "fieldRequired" in the JSON.
            return JsonConvert.SerializeObject(Resources, Newtonsoft.Json.Formatting.Indented, settings);
        }

        public string IsAltum()
        {
            // Returns "true" or "false" in lower case, ready to drop into script.
            return (AppSettings.GetApplicationType == ApplicationType.Altum).ToString().ToLower();
        }

    }

    public abstract class CpWebViewPageBase : CpWebViewPageBase<dynamic>
    {
    }
}
