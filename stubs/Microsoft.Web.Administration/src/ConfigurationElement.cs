// Stand-in for Microsoft.Web.Administration's configuration elements: named attributes and child
// collections held in memory (nothing is read from or written to IIS).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Web.Administration
{
    public class ConfigurationElement
    {
        private readonly List<ConfigurationAttribute> attributes = new List<ConfigurationAttribute>();
        private readonly Dictionary<string, ConfigurationElementCollection> collections =
            new Dictionary<string, ConfigurationElementCollection>(StringComparer.OrdinalIgnoreCase);

        public ConfigurationAttributeCollection Attributes => new ConfigurationAttributeCollection(attributes);

        public object this[string attributeName]
        {
            get => attributes.FirstOrDefault(a => string.Equals(a.Name, attributeName, StringComparison.OrdinalIgnoreCase))?.Value;
            set
            {
                // Any name is accepted and added here; Microsoft.Web.Administration only knows
                // attributes its schema defines and throws for others.
                var attribute = attributes.FirstOrDefault(a => string.Equals(a.Name, attributeName, StringComparison.OrdinalIgnoreCase));
                if (attribute == null)
                    attributes.Add(attribute = new ConfigurationAttribute(attributeName));
                attribute.Value = value;
            }
        }

        public ConfigurationElementCollection GetCollection(string collectionName)
        {
            ConfigurationElementCollection collection;
            if (!collections.TryGetValue(collectionName, out collection))
                collections[collectionName] = collection = new ConfigurationElementCollection();
            return collection;
        }
    }

    public sealed class ConfigurationAttribute
    {
        internal ConfigurationAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public object Value { get; set; }
    }

    public sealed class ConfigurationAttributeCollection : IEnumerable<ConfigurationAttribute>
    {
        private readonly List<ConfigurationAttribute> items;

        internal ConfigurationAttributeCollection(List<ConfigurationAttribute> items)
        {
            this.items = items;
        }

        public IEnumerator<ConfigurationAttribute> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConfigurationElementCollectionBase<T> : ConfigurationElement, IEnumerable<T> where T : ConfigurationElement
    {
        protected readonly List<T> Items = new List<T>();

        public int Count => Items.Count;

        public T this[int index] => Items[index];

        public T Add(T element)
        {
            Items.Add(element);
            return element;
        }

        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class ConfigurationElementCollection : ConfigurationElementCollectionBase<ConfigurationElement>
    {
    }
}
