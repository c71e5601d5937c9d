namespace Shared.Sql.Connection
{
    /// <summary>
    /// One row of sys.master_files for a database: a data (ROWS) or log (LOG) file. Size and MaxSize
    /// are in 8 KB pages as SQL Server keeps them (MaxSize -1: unlimited, 0: no growth).
    /// </summary>
    public class FilespecDTO
    {
        public const string DataFileType = "ROWS";
        public const string LogFileType = "LOG";

        public string Name { get; set; }
        public string PhysicalName { get; set; }
        public string TypeDesc { get; set; }
        public long Size { get; set; }
        public long MaxSize { get; set; }

        public override string ToString() => $"{TypeDesc} {Name}: {PhysicalName}, {Size} pages, max {MaxSize}";
    }
}
