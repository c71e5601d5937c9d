/*
 * Links a custom action to a database by their IDs, optionally narrowed to a dimension, property
 * and stream name, each at most 50 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class CustomActionDatabase
    {
        public int CustomActionID { get; set; }
        public int DatabaseID { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Dimension { get; set; }

        public int ID { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Property { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Stream { get; set; }
    }
}
