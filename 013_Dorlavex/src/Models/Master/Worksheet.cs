/*
 * Holds a worksheet's ID and title, and data-annotation validation requires both to be present.
 */
namespace Dorlavex.Models.Master
{
    using System.ComponentModel.DataAnnotations;

    public class Worksheet
    {
        [Required]
        public string ID { get; set; }

        [Required]
        public string Title { get; set; }
   }
}
