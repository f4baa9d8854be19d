namespace CustomerPanel.Infrastructure
{
    /// <summary>
    /// Resource groups the views load their texts from (ResourcesManager.GetResources); the values
    /// are the ids of the matching areas in AppAreas.
    /// </summary>
    public enum XsId : byte
    {
        Shared = AppAreas.Common,
        Services = AppAreas.Service,
        Category = AppAreas.Items
    }
}
