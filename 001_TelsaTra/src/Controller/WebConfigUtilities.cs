/*
 * Moves connection settings and carried-over entries between an application folder's web.config
 * and a WebConfigDetails. LoadWebConfigDetails decrypts a protected connectionStrings section and
 * unwraps each Entity Framework string to its SqlClient part. It takes the server and credentials
 * from the master entry alone, and only the database name from the other three. CreateWebConfig
 * goes the other way: it rewrites the four named entries from one shared server and credential
 * set, encrypts the section again when the loaded one was encrypted, and puts back the machineKey
 * and sessionState XML read earlier.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace TelsaTra.Controller
{
    /// <summary>
    /// Reads and writes the web.config of an application folder. The application's connection strings are Entity
    /// Framework ones around a SqlClient string, the form the web application reads (013
    /// WebConfigConnectionStringProvider).
    /// </summary>
    public static class WebConfigUtilities
    {
        public const string WebConfigFileName = "web.config";

        public const string DorlavexMasterConnectionName = "DorlavexMaster";
        public const string DorlavexSyncConnectionName = "DorlavexSync";
        public const string DorlavexCRMConnectionName = "DorlavexCRM";
        public const string DorlavexRebatesConnectionName = "DorlavexRebates";

        /// <summary>
        /// Writes the connection strings and carried-over entries into the folder's web.config,
        /// keeping the rest of a file the package already holds, or starting a new one.
        /// </summary>
        public static void CreateWebConfig(DirectoryInfo directory, WebConfigDetails details)
        {
            var path = Path.Combine(directory.FullName, WebConfigFileName);
            // An existing file is edited in place, so its entries other than the ones set below
            // survive; without a file, a bare configuration root is started.
            var document = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("configuration"));
            var configuration = document.Root;

            var connectionStrings = GetOrAddElement(configuration, "connectionStrings");
            SetConnectionString(connectionStrings, DorlavexMasterConnectionName, details, details.DorlavexMasterName);
            SetConnectionString(connectionStrings, DorlavexSyncConnectionName, details, details.DorlavexSyncName);
            SetConnectionString(connectionStrings, DorlavexCRMConnectionName, details, details.CRMDatabaseName);
            SetConnectionString(connectionStrings, DorlavexRebatesConnectionName, details, details.DorlavexRebatesName);
            // Encryption comes after all four entries are added, because ProtectSection replaces
            // the section's whole contents with one encrypted element; an entry added later would
            // sit outside it unencrypted.
            if (details.DBCredentialsAreEncrypted)
                ProtectSection(connectionStrings);

            var systemWeb = GetOrAddElement(configuration, "system.web");
            SetEntry(systemWeb, "machineKey", details.MachineKeyEntry);
            SetEntry(systemWeb, "sessionState", details.SessionStateEntry);

            document.Save(path);
        }

        /// <summary>
        /// Reads the web.config in the folder at path, or gives details with nothing loaded when there is none.
        /// </summary>
        public static WebConfigDetails LoadWebConfigDetails(string path)
        {
            // A blank path gives null, while a folder with no web.config gives empty details whose
            // ConnectionStrings is still null.
            if (string.IsNullOrWhiteSpace(path))
                return null;

            var filePath = Path.Combine(System.Environment.ExpandEnvironmentVariables(path), WebConfigFileName);
            if (!File.Exists(filePath))
                return new WebConfigDetails();

            var configuration = XDocument.Load(filePath).Root;
            var details = new WebConfigDetails { ConnectionStrings = new Dictionary<string, string>() };

            var connectionStrings = configuration.Element("connectionStrings");
            // The protected form carries configProtectionProvider on the section element; its
            // value names the provider used to decrypt, and its presence alone sets
            // DBCredentialsAreEncrypted.
            var protectionProvider = (string)connectionStrings?.Attribute("configProtectionProvider");
            details.DBCredentialsAreEncrypted = protectionProvider != null;
            if (details.DBCredentialsAreEncrypted)
                connectionStrings = UnprotectSection(connectionStrings, protectionProvider);
            if (connectionStrings != null)
            {
                // Entries without a name are skipped; when a name repeats, the last entry's
                // connection string wins.
                foreach (var add in connectionStrings.Elements("add"))
                {
                    var name = (string)add.Attribute("name");
                    if (name != null)
                        details.ConnectionStrings[name] = (string)add.Attribute("connectionString");
                }
            }

            string master;
            // Server, security mode and credentials come only from the master entry, e.g. the
            // inner string "Data Source=SQL1;Initial Catalog=AppMaster;Integrated Security=True"
            // gives DBServerName SQL1, DorlavexMasterName AppMaster, integrated security true, and
            // an empty username and password.
            if (details.ConnectionStrings.TryGetValue(DorlavexMasterConnectionName, out master))
            {
                var builder = new SqlConnectionStringBuilder(GetProviderConnectionString(master));
                details.DBServerName = builder.DataSource;
                details.DBIsUsingIntegratedSecurity = builder.IntegratedSecurity;
                details.DBUsername = builder.UserID;
                details.DBPassword = builder.Password;
                details.DorlavexMasterName = builder.InitialCatalog;
            }
            details.DorlavexSyncName = GetDatabaseName(details, DorlavexSyncConnectionName);
            details.CRMDatabaseName = GetDatabaseName(details, DorlavexCRMConnectionName);
            details.DorlavexRebatesName = GetDatabaseName(details, DorlavexRebatesConnectionName);

            var systemWeb = configuration.Element("system.web");
            // Kept as XML text, attributes and children included, so CreateWebConfig can parse it
            // back unchanged into the new file.
            details.MachineKeyEntry = systemWeb?.Element("machineKey")?.ToString();
            details.SessionStateEntry = systemWeb?.Element("sessionState")?.ToString();

            var appSettings = configuration.Element("appSettings");
            details.LDAPConnectionString = GetAppSetting(appSettings, "LDAPConnectionString");
            details.LDAPUsername = GetAppSetting(appSettings, "LDAPUsername");
            details.LDAPPassword = GetAppSetting(appSettings, "LDAPPassword");

            return details;
        }

        private static string GetAppSetting(XElement appSettings, string key)
        {
            // The value of the first add element whose key matches exactly, case included; null
            // when appSettings, the entry or its value is missing.
            return (string)appSettings?.Elements("add").FirstOrDefault(a => (string)a.Attribute("key") == key)?.Attribute("value");
        }

        private static string GetDatabaseName(WebConfigDetails details, string connectionName)
        {
            string connectionString;
            if (!details.ConnectionStrings.TryGetValue(connectionName, out connectionString))
                return null;
            return new SqlConnectionStringBuilder(GetProviderConnectionString(connectionString)).InitialCatalog;
        }

        private static string GetProviderConnectionString(string connectionString)
        {
            // Unwraps the Entity Framework form to the SqlClient string held in its provider
            // connection string part.
            return new EntityConnectionStringBuilder(connectionString).ProviderConnectionString;
        }

        private static XElement GetOrAddElement(XElement parent, string name)
        {
            var element = parent.Element(name);
            if (element == null)
            {
                element = new XElement(name);
                parent.Add(element);
            }
            return element;
        }

        private static void SetConnectionString(XElement connectionStrings, string name, WebConfigDetails details, string databaseName)
        {
            // Every entry is written, a blank name too: the web application reads all four.
            connectionStrings.Elements("add").Where(a => (string)a.Attribute("name") == name).Remove();

            // A null server or database name becomes an empty string, so a missing database still
            // writes an entry with an empty Initial Catalog.
            var builder = new SqlConnectionStringBuilder
                          {
                              DataSource = details.DBServerName ?? "",
                              InitialCatalog = databaseName ?? "",
                              IntegratedSecurity = details.DBIsUsingIntegratedSecurity
                          };
            // Under integrated security no user or password is written, even when the details
            // still hold them from an earlier file.
            if (!details.DBIsUsingIntegratedSecurity)
            {
                builder.UserID = details.DBUsername ?? "";
                builder.Password = details.DBPassword ?? "";
            }

            // The same wrapping that GetProviderConnectionString unwraps on load: metadata from
            // the resources of every loaded assembly, with SqlClient as the provider.
            var entityBuilder = new EntityConnectionStringBuilder
                                {
                                    Metadata = "res://*/",
                                    Provider = "System.Data.SqlClient",
                                    ProviderConnectionString = builder.ConnectionString
                                };

            connectionStrings.Add(new XElement("add",
                new XAttribute("name", name),
                new XAttribute("providerName", "System.Data.EntityClient"),
                new XAttribute("connectionString", entityBuilder.ConnectionString)));
        }

        /// <summary>
        /// Protects the section as the framework's protected configuration does (SectionInformation.ProtectSection):
        /// its XML encrypted by the machine's default provider, which configProtectionProvider names, so
        /// WebConfigurationManager reads it decrypted. Written into this document, as Configuration.Save would
        /// rewrite the whole file.
        /// </summary>
        private static void ProtectSection(XElement section)
        {
            var provider = ProtectedConfiguration.Providers[ProtectedConfiguration.DefaultProvider];
            var encrypted = provider.Encrypt(ToXmlNode(section));
            // ReplaceAll drops the section's former attributes and add elements, leaving only the
            // provider attribute and the single encrypted element that UnprotectSection later
            // decrypts.
            section.ReplaceAll(new XAttribute("configProtectionProvider", provider.Name), XElement.Parse(encrypted.OuterXml));
        }

        private static XElement UnprotectSection(XElement section, string providerName)
        {
            // The protected section holds one child element, the one ProtectSection wrote;
            // decrypting it yields the plain connectionStrings element whose add entries the
            // loader then reads.
            var decrypted = ProtectedConfiguration.Providers[providerName].Decrypt(ToXmlNode(section.Elements().First()));
            return XElement.Parse(decrypted.OuterXml);
        }

        private static XmlNode ToXmlNode(XElement element)
        {
            var document = new XmlDocument();
            // Goes through text because the protection providers take and return XmlNode, not LINQ
            // to XML elements.
            document.LoadXml(element.ToString());
            return document.DocumentElement;
        }

        private static void SetEntry(XElement systemWeb, string name, string entry)
        {
            if (string.IsNullOrWhiteSpace(entry))
                return;
            // Every element of that name is removed before the parsed one is added, so the file
            // ends up with exactly one.
            systemWeb.Elements(name).Remove();
            systemWeb.Add(XElement.Parse(entry));
        }
    }
}
