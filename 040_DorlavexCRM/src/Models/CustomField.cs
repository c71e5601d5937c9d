/*
 * Describes one custom field: its customisation ID, group, name, type, lookup text, and required
 * and visible flags. Group, Name and Type are capped at 50 characters, but none is marked
 * required, and Lookup has no cap.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.CRM.Models
{
    public class CustomField
    {
        public int CustomisationID { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Group { get; set; }

        public int ID { get; set; }

        public bool IsRequired { get; set; }

        public bool IsVisible { get; set; }

        public string Lookup { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Type { get; set; }
    }
}
