/*
 * Extends BaseContact with company, name parts, a job title ID, a mobile number and a prefix, and
 * Contact derives from it in turn. None of the added fields is required: each added string is
 * capped at 320 characters and JobTitleID may be null. As a result, a lead needs only the
 * inherited Name to pass validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.CRM.Models
{
    public class Lead : BaseContact
    {
        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Company { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string FirstName { get; set; }

        public int? JobTitleID { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string LastName { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string MiddleName { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Mobile { get; set; }

        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Prefix { get; set; }
    }
}
