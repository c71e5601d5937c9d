/*
 * Request body for updating an app-generated item, checked by data annotations before use.
 */
using Dorlavex.Sync.CrossRuntime.WebApi;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Controllers.API
{
    public class UpdateAppGeneratedItemRequestDto
    {
        /// <summary>
        /// `Range` rejects zero and negative ids.
        /// </summary>
        [Required]
        [Range(1, int.MaxValue, ErrorMessage = "AppGeneratedDataId needs to be greater than 0.")]
        public int AppGeneratedDataId { get; set; }

        /// <summary>
        /// `Required` rejects a missing array and `MinLength(1)` rejects an empty one.
        /// </summary>
        [Required]
        [MinLength(1, ErrorMessage = "An item is expected to have at least one column.")]
        public ColumnDto[] ExpectedColumns { get; set; }
    }
}
