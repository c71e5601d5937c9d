// Stand-in for Microsoft.Web.Administration's Site, Application and VirtualDirectory and their
// collections: in-memory objects only; nothing reaches IIS until ServerManager.CommitChanges, which fails here.
using System.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class Site : ConfigurationElement
    {
        internal Site(string name)
        {
            Name = name;
            Applications = new ApplicationCollection();
        }

        public ApplicationCollection Applications { get; }

        public string Name { get; set; }
    }

    public sealed class SiteCollection : ConfigurationElementCollectionBase<Site>
    {
        public Site this[string name] => Items.FirstOrDefault(s => s.Name == name);

        public Site Add(string name, string physicalPath, int port)
        {
            var site = new Site(name);
            var binding = new ConfigurationElement();
            binding["protocol"] = "http";
            binding["bindingInformation"] = "*:" + port + ":";
            site.GetCollection("bindings").Add(binding);
            site.Applications.Add("/", physicalPath);
            return Add(site);
        }
    }

    public sealed class Application : ConfigurationElement
    {
        internal Application(string path)
        {
            Path = path;
            VirtualDirectories = new VirtualDirectoryCollection();
        }

        public string ApplicationPoolName { get; set; }

        public string Path { get; set; }

        public VirtualDirectoryCollection VirtualDirectories { get; }
    }

    public sealed class ApplicationCollection : ConfigurationElementCollectionBase<Application>
    {
        public Application Add(string path, string physicalPath)
        {
            var application = new Application(path);
            application.VirtualDirectories.Add(new VirtualDirectory { Path = "/", PhysicalPath = physicalPath });
            return Add(application);
        }
    }

    public sealed class VirtualDirectory : ConfigurationElement
    {
        public string Path { get; set; }

        public string PhysicalPath { get; set; }
    }

    public sealed class VirtualDirectoryCollection : ConfigurationElementCollectionBase<VirtualDirectory>
    {
    }
}
