using Dorlavex.Sync.CrossRuntime.ColumnContract;

namespace Dorlavex.Sync.CrossRuntime.WebApi
{
    /// <summary>
    /// A column of an item as the Web API sends it (api/items/{id}/columns) and as the column
    /// definitions file stores it.
    /// </summary>
    public class ColumnDto : IColumnContract
    {
        public int ItemID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The sync data type code, e.g. "T50", "N2", "D".
        /// </summary>
        public string Type { get; set; }

        public int Sequence { get; set; }

        /// <summary>
        /// The type code the user chose for the column in place of <see cref="Type"/>, or null.
        /// </summary>
        public string UserDefinedType { get; set; }
    }
}
