/*
 * Maps a row of fs.RetainedEarning, a dimension for one database that owns its retained earning
 * mappings.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.FS.Entities
{
    [Table("fs.RetainedEarning")]
    public class EFRetainedEarning
    {
        public int ID { get; set; }

        public int DatabaseID { get; set; }

        public string Dimension { get; set; }

        /// <summary>
        /// No constructor initialises this, so it is null on an instance made with new until it is
        /// assigned.
        /// </summary>
        public virtual ICollection<EFRetainedEarningMapping> Mappings { get; set; }
    }
}
