/*
 * A print entry is a configuration element that is itself a collection of field children, each
 * keyed by its name, so one print maps field names such as SourceId to integer values.
 */
using System.Collections.Generic;
using System.Configuration;

namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// One print entry (e.g. name "FS-pl") holding its fields SourceId, FormatId and PrintId.
    /// </summary>
    public class PrintElement : ConfigurationElementCollection
    {
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get { return (string)base["name"]; }
        }

        protected override string ElementName
        {
            get { return "field"; }
        }

        /// <summary>
        /// BasicMap together with ElementName "field" lets the children be written directly as
        /// field tags, without add, remove or clear tags.
        /// </summary>
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new PrintFieldElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((PrintFieldElement)element).Name;
        }

        /// <summary>
        /// The new typed enumerator yields the fields in Web.config order, through BaseGet by
        /// index, when iterated through a PrintElement variable.
        /// </summary>
        public new IEnumerator<PrintFieldElement> GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
                yield return (PrintFieldElement)BaseGet(i);
        }
    }
}
