/*
 * Wraps a single resource type id stored as a byte.
 */
namespace CustomerPanel.Data.Model
{
    public class ResourcesTypes
    {
        public byte ResourceTypeId { get; set; }
    }
}
