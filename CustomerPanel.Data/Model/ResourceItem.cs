/*
 * One text resource holding a key, a value and a byte type code.
 */
namespace CustomerPanel.Data.Model
{
    public class ResourceItem
    {
        public byte Type { get; set; }

        public string Key { get; set; }
        public string Value { get; set; }
    }
}
