using System.Collections.Generic;
using System.Configuration;

namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// The print entries of the printSettings section, enumerated in the order of Web.config.
    /// </summary>
    public class PrintElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new PrintElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((PrintElement)element).Name;
        }

        public new IEnumerator<PrintElement> GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
                yield return (PrintElement)BaseGet(i);
        }
    }
}
