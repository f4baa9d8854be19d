using Insight.Database;

namespace CustomerPanel.Data.Model
{
    /// <summary>
    /// Row read from a CustomerPanel procedure; its columns are read by name.
    /// </summary>
    public class CartItemPrice : FastExpando
    {
        public string SourceNumberSI { get { return (string)this["SourceNumberSI"]; } }
        public string DescriptionSI { get { return (string)this["DescriptionSI"]; } }
    }
}
