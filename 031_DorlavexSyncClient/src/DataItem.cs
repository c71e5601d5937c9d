/*
 * Abstract base for data items: each new instance gets a random Guid, and subclasses may override
 * hash clearing, which empties MD5Hash, and validation, which passes by default.
 */
using System;
using System.Xml.Serialization;
using Dorlavex.Sync.Client.ParametersProvider;

namespace Dorlavex.Sync.Client
{
    public abstract class DataItem : IMd5Clearable
    {
        protected DataItem()
        {
            // An item loaded from XML gets its stored Guid afterwards through the public setter.
            Guid = Guid.NewGuid();
        }

        public Guid Guid { get; set; }

        public bool IsDisabled { get; set; }

        [XmlIgnore]
        public bool IsSelected { get; set; }

        public virtual string MD5Hash { get; set; }

        public string Name { get; set; }

        public abstract string Title { get; }

        public virtual void ClearMD5s()
        {
            MD5Hash = "";
        }

        public virtual (bool isValid, string errorMessage) Validate(IParametersProvider parametersProvider) => (true, null);
    }
}
