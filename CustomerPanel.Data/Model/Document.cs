using Insight.Database;

namespace CustomerPanel.Data.Model
{
    /// <summary>
    /// Row read from a CustomerPanel procedure; its columns are read by name.
    /// </summary>
    public class Document : FastExpando
    {
        public string Operator { get { return (string)this["Operator"]; } }
        public string Password { get { return (string)this["Password"]; } }
        public string Database { get { return (string)this["Database"]; } }
        public string KeyServer { get { return (string)this["KeyServer"]; } }
    }
}
