using System;

namespace Dorlavex.Sync.CrossRuntime.ColumnContract.Mapping
{
    /// <summary>
    /// A column read from a data reader's schema, with the sync data type it maps to and the CLR
    /// type the reader gives for it.
    /// </summary>
    public class SyncDataTypedColumn : IColumnContract
    {
        public SyncDataTypedColumn(string name, string type, Type clrType)
        {
            Name = name;
            Type = type;
            ClrType = clrType;
        }

        public string Name { get; }

        public string Type { get; }

        public Type ClrType { get; }
    }
}
