using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// A named group within a setup build. Description holds the group name and is required, along
    /// with SetupID.
    /// </summary>
    public class Group
    {
        /// <summary>
        /// Primary key
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Group Name
        /// </summary>
        [Required]
        public string Description { get; set; }

        /// <summary>
        /// The setup build ID that is used.
        /// </summary>
        [Required]
        public int SetupID { get; set; }
    }
}
