/*
 * Describes a widget on a slide, referenced by SlideID, with a required name and type, a free-form
 * Json string and an optional database ID.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class PresentationWidget
    {
        public int ID { get; set; }
        public int SlideID { get; set; }
        /// <summary>
        /// Names past 100 characters report MAX_LENGTH:100, while Type below allows only 50.
        /// </summary>
        [MaxLength(100, ErrorMessage = "MAX_LENGTH:{1}")]
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Name { get; set; }
        public string Description { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Type { get; set; }
        public int? DatabaseID { get; set; }
        public string Json { get; set; }
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTime ModifiedOn { get; set; }
    }
}
