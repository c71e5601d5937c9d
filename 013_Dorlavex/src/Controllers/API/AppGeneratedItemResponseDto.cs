/*
 * Flat response body for an app-generated item, filled with the plain values that ToResponseDto
 * unwraps from the typed model.
 */
namespace Dorlavex.Controllers.API
{
    public class AppGeneratedItemResponseDto
    {
        public int Id { get; set; }

        public int SourceId { get; set; }

        public int AppGeneratedDataId { get; set; }

        public string Name { get; set; }

        public Sync.CrossRuntime.WebApi.ColumnDto[] ExpectedColumns { get; set; }
    }
}
