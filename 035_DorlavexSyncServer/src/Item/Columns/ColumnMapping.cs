/*
 * Pairs a required column name with an optional type code that SyncDataTypeAttribute validates.
 */
using System.ComponentModel.DataAnnotations;
using Dorlavex.Sync.CrossRuntime;


namespace Dorlavex.Sync.Server.Item.Columns
{
    public class ColumnMapping
    {
        [Required]
        public string Name { get; set; }

        [SyncDataType]
        public string UserDefinedType { get; set; }
    }
}
