/*
 * Holds one column's name and type for the sync column contract; the name is fixed at
 * construction, while the type can be reassigned later.
 */
using Dorlavex.Sync.CrossRuntime.ColumnContract;

namespace Dorlavex.Sync.DataLoad.SessionColumns
{
    public class ColumnContract : IColumnContract
    {
        public ColumnContract(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public string Type { get; set; }
    }
}
