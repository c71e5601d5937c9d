/*
 * Named job title. Name is required and capped at 50 characters, and a longer name fails with
 * MAX_LENGTH:50.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.CRM.Models
{
    public class JobTitle
    {
        public int ID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }
    }
}
