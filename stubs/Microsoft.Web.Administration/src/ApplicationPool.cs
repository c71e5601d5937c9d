// Stand-in for Microsoft.Web.Administration's ApplicationPool and its settings: the settings are held in
// memory; starting or stopping a pool needs IIS's process activation service, which is not here, so it fails.
using System;
using System.IO;
using System.Linq;

namespace Microsoft.Web.Administration
{
    public enum ObjectState
    {
        Starting = 0,
        Started = 1,
        Stopping = 2,
        Stopped = 3,
        Unknown = 4
    }

    public enum ProcessModelIdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4
    }

    public sealed class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(string name)
        {
            Name = name;
            ProcessModel = new ApplicationPoolProcessModel();
            Recycling = new ApplicationPoolRecycling();
        }

        public string ManagedRuntimeVersion { get; set; }

        public string Name { get; set; }

        public ApplicationPoolProcessModel ProcessModel { get; }

        public ApplicationPoolRecycling Recycling { get; }

        /// <summary>
        /// Always Unknown in this stub; Microsoft.Web.Administration reads the pool's run state
        /// from IIS.
        /// </summary>
        public ObjectState State => ObjectState.Unknown;

        public ObjectState Start()
        {
            throw new FileNotFoundException(ServerManager.IisMissingMessage, @"redirection.config");
        }

        public ObjectState Stop()
        {
            throw new FileNotFoundException(ServerManager.IisMissingMessage, @"redirection.config");
        }
    }

    public sealed class ApplicationPoolCollection : ConfigurationElementCollectionBase<ApplicationPool>
    {
        public ApplicationPool this[string name] => Items.FirstOrDefault(p => p.Name == name);

        public ApplicationPool Add(string name)
        {
            return Add(new ApplicationPool(name));
        }
    }

    public sealed class ApplicationPoolProcessModel : ConfigurationElement
    {
        public ProcessModelIdentityType IdentityType { get; set; } = ProcessModelIdentityType.ApplicationPoolIdentity;

        public TimeSpan IdleTimeout { get; set; } = TimeSpan.FromMinutes(20);

        public string UserName { get; set; }
    }

    public sealed class ApplicationPoolRecycling : ConfigurationElement
    {
        public ApplicationPoolPeriodicRestart PeriodicRestart { get; } = new ApplicationPoolPeriodicRestart();
    }

    public sealed class ApplicationPoolPeriodicRestart : ConfigurationElement
    {
        public TimeSpan Time { get; set; } = TimeSpan.FromMinutes(1740);
    }
}
