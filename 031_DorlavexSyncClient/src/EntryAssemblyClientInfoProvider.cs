/*
 * Reports the entry assembly's name and version; the name is null when there is no entry assembly,
 * while the version call needs one.
 */
using System.Reflection;

namespace Dorlavex.Sync.Client
{
    public class EntryAssemblyClientInfoProvider : ISyncClientInfo
    {
        public string GetName()
        {
            return Assembly.GetEntryAssembly()?.GetName()?.Name;
        }

        public System.Version GetVersion()
        {
            return new System.Version(Assembly.GetEntryAssembly().GetName().Version.ToString());
        }
    }
}
