namespace TelsaTra.Controller
{
    /// <summary>What the installer read from an existing application database: which kind it is meant to be, and
    /// whether the database of that name really is one.</summary>
    public class DorlavexAppDbDetails
    {
        public AppDatabaseType Type { get; set; }
        public bool IsExistingDbValid { get; set; }
    }
}
