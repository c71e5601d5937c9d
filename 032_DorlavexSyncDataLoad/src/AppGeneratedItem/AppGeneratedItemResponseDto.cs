/*
 * Mutable transport shape for an app-generated item, holding plain int and string values plus an
 * array of expected columns.
 */
using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Sync.DataLoad.AppGeneratedItem
{
    public class AppGeneratedItemResponseDto
    {
        public int Id { get; set; }
        public int SourceId { get; set; }
        public int AppGeneratedDataId { get; set; }
        public string Name { get; set; }
        public ColumnDto[] ExpectedColumns { get; set; }
    }
}
