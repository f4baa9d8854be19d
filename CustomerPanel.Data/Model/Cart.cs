using Insight.Database;

namespace CustomerPanel.Data.Model
{
    /// <summary>
    /// Row read from a CustomerPanel procedure; its columns are read by name.
    /// </summary>
    public class Cart : FastExpando
    {
        public string Name { get { return (string)this["Name"]; } }
        public string Code { get { return (string)this["Code"]; } }
        public object Quantity { get { return this["Quantity"]; } }
        public string BasicUnit { get { return (string)this["BasicUnit"]; } }
        public string AuxiliaryUnit { get { return (string)this["AuxiliaryUnit"]; } }
    }
}
