using System.IO;

namespace TelsaTra.Properties
{
    /// <summary>
    /// The installer's resources, embedded by TelsaTra.csproj: the web application's site root, zipped by the build
    /// (DorlavexZIP, never committed), the script that moves the LDAP settings into the master database, and the licence
    /// terms shown on the licence agreement page.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] DorlavexZIP
        {
            get
            {
                using (var stream = Open("DorlavexZIP.zip"))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
        }

        internal static string LDAPSQL => ReadText("LDAPSQL.sql");

        internal static string TermsAndConditions => ReadText("TermsAndConditions.rtf");

        private static Stream Open(string name)
        {
            return typeof(Resources).Assembly.GetManifestResourceStream("TelsaTra.Properties." + name);
        }

        private static string ReadText(string name)
        {
            using (var reader = new StreamReader(Open(name)))
                return reader.ReadToEnd();
        }
    }
}
