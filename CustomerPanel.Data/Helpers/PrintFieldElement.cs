using System.Configuration;

namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// One field of a print entry: &lt;field name="SourceId" value="1" /&gt;.
    /// </summary>
    public class PrintFieldElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)base["name"]; }
        }

        [ConfigurationProperty("value", IsRequired = true)]
        public int Value
        {
            get { return (int)base["value"]; }
        }
    }
}
