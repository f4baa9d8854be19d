using Insight.Database;

namespace CustomerPanel.Data.Model
{
    /// <summary>
    /// Row read from a CustomerPanel procedure; its columns are read by name.
    /// </summary>
    public class DocumentResult : FastExpando
    {
    }
}
