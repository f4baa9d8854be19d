/*
 * Maps the printSettings section to typed objects: Prints reads the prints child as a
 * PrintElementCollection.
 */
using System.Configuration;

namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// Web.config section printSettings:
    /// &lt;printSettings&gt;&lt;prints&gt;&lt;print name="FS-pl"&gt;&lt;field name="SourceId" value="1" /&gt;...&lt;/print&gt;&lt;/prints&gt;&lt;/printSettings&gt;
    /// </summary>
    public class PrintSettingsSection : ConfigurationSection
    {
        /// <summary>
        /// AddItemName makes each item a print tag instead of the default add tag.
        /// </summary>
        [ConfigurationProperty("prints", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(PrintElement), AddItemName = "print")]
        public PrintElementCollection Prints
        {
            get { return (PrintElementCollection)base["prints"]; }
        }
    }
}
