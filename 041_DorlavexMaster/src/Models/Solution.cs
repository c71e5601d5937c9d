/*
 * Records an installed solution: owner, name, description, install and version dates and a Linked
 * flag, with validation rules on the dates and name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class Solution
    {
        public string Description { get; set; }
        public int ID { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTime InstallDate { get; set; }
        /// <summary>
        /// Name carries no Required rule, so only its 50-character limit is checked.
        /// </summary>
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }
        public int OwnerID { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTime VersionDate { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public bool Linked { get; set; }
    }
}
