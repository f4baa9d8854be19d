using System.ComponentModel.DataAnnotations;

namespace CustomerPanel.Infrastructure
{
    /// <summary>
    /// Required attribute whose message comes from the resource store, resources of type 1 in the
    /// language of the request's culture ("FieldRequired" with "%s" replaced by the field label).
    /// </summary>
    public class LocalizedRequiredAttribute : RequiredAttribute
    {
        public string ResourceKey { get; set; }

        public override string FormatErrorMessage(string name)
        {
            var errorMessageFormat = ResourcesManager.GetResource(AppAreas.Login, "FieldRequired");
            var resource = ResourcesManager.GetResource(AppAreas.Login, ResourceKey);
            // If either resource is missing, the standard English message is used so validation
            // still reports something.
            if (errorMessageFormat == null || resource == null)
            {
                return base.FormatErrorMessage(name);
            }
            return errorMessageFormat.Replace("%s", resource);
        }
    }
}
