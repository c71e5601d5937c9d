/*
 * Carries the validated input for creating an app-generated item: a data ID of at least 1, a
 * required name of at most 100 characters, and at least one expected column.
 */
using System.ComponentModel.DataAnnotations;
using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Controllers.API
{
    public class CreateAppGeneratedItemRequestDto
    {
        [Required]
        [Range(1, int.MaxValue, ErrorMessage = "AppGeneratedDataId needs to be greater than 0.")]
        public int AppGeneratedDataId { get; set; }

        [Required]
        [StringLength(100, ErrorMessage = "Item name must exist and not be longer than 100 characters.")]
        public string Name { get; set; }

        [Required]
        [MinLength(1, ErrorMessage = "An item is expected to have at least one column.")]
        public ColumnDto[] ExpectedColumns { get; set; }
    }
}
