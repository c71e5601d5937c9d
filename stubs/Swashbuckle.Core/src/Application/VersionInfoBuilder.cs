// Stand-in for Swashbuckle.Core: collects the API versions, each served as its own document.
using System.Collections.Generic;

namespace Swashbuckle.Application
{
    public class VersionInfoBuilder
    {
        internal IDictionary<string, Info> Versions { get; } = new Dictionary<string, Info>();

        public Info Version(string version, string title)
        {
            var info = new Info { version = version, title = title };
            Versions[version] = info;
            return info;
        }
    }
}
