namespace Dorlavex
{
    /// <summary>
    /// The web application's version as a string, for pages that show or hand on the running version.
    /// </summary>
    public static class AssemblyVersion
    {
        public static readonly string versionString = typeof(AssemblyVersion).Assembly.GetName().Version.ToString();
    }
}
