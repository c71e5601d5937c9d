/*
 * A user's saved view on one dimension of a database, with its definition kept as an XML string, a
 * required name and a last modified time.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class CustomView
    {
        public int DatabaseID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Dimension { get; set; }

        public int ID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTime ModifiedOn { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Name { get; set; }

        public int OwnerID { get; set; }

        public string XML { get; set; }
    }
}
