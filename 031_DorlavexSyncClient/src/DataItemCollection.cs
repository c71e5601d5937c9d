/*
 * Abstract data item that owns a list of child items; clearing hashes runs from the collection
 * down through its descendants, and subclasses define how the children are refreshed.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Dorlavex.Sync.Client.ParametersProvider;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    public abstract class DataItemCollection : DataItem
    {
        protected DataItemCollection()
        {
            Children = new List<DataItem>();
        }

        public List<DataItem> Children { get; set; }

        [XmlIgnore]
        public int LastUsedChildID { get; set; }

        public virtual void AddChild(DataItem dataItem)
        {
            Children.Add(dataItem);
        }

        public override void ClearMD5s()
        {
            base.ClearMD5s();

            // A child may itself be a collection, so this call reaches the whole tree.
            foreach (var dataItem in Children)
            {
                dataItem.ClearMD5s();
            }
        }

        public abstract void UpdateChildren(ILogger logger, IParametersProvider parametersProvider);
    }
}
