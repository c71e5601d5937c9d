/*
 * A slide of a presentation, linked by PresentationID, with an optional name of up to 50
 * characters and an integer Position.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class Slide
    {
        public int ID { get; set; }
        public int PresentationID { get; set; }
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }
        public string Description { get; set; }
        public int Position { get; set; }
    }
}
