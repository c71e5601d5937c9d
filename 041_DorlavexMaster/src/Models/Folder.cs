/*
 * Folder with an ID, a required name and two flags; the int constructor builds an instance
 * carrying only the ID.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Folder
    /// </summary>
    public class Folder
    {
        public Folder() { }

        public Folder(int id)
        {
            ID = id;
        }

        public bool? CanAcceptPost { get; set; }

        public int ID { get; set; }

        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        public string Name { get; set; }

        public bool NativeDashboard { get; set; }
    }
}
