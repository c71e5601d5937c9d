using System.Collections.Generic;

namespace Shared.Sql
{
    /// <summary>
    /// An index on a table: its name, the object it sits on, its kind, columns and compression.
    /// </summary>
    public class IndexInformation
    {
        public string Name { get; set; }

        public string ObjectSchema { get; set; }

        public string ObjectName { get; set; }

        public IndexType Type { get; set; }

        public List<string> Columns { get; set; } = new List<string>();

        public bool IsUnique { get; set; }

        public DataCompressionType DataCompressionType { get; set; }
    }
}
