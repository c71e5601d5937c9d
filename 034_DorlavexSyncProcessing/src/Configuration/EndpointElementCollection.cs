/*
 * Holds repeated endpoint elements, each created as an EndpointElement and identified by its
 * QueueName. Child tags named endpoint match in any letter case, IsReadOnly returning false keeps
 * the collection editable, and the int indexer reads an element by position.
 */
using System;
using System.Configuration;

namespace Dorlavex.Sync.Processing.Configuration
{
    [ConfigurationCollection(typeof(EndpointElement))]
    public class EndpointElementCollection : ConfigurationElementCollection
    {
        private const string PROPERTY_NAME = "endpoint";

        public override ConfigurationElementCollectionType CollectionType => ConfigurationElementCollectionType.BasicMapAlternate;

        protected override string ElementName => PROPERTY_NAME;

        protected override bool IsElementName(string elementName)
        {
            return elementName.Equals(PROPERTY_NAME, StringComparison.OrdinalIgnoreCase);
        }

        public override bool IsReadOnly()
        {
            return false;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new EndpointElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The queue name is each entry's key within the collection.
            return ((EndpointElement)element).QueueName;
        }

        public EndpointElement this[int idx] => (EndpointElement)BaseGet(idx);
    }
}
