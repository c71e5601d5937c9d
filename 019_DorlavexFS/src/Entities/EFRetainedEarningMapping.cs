/*
 * Maps a row of fs.RetainedEarningMapping, which links an entity and an account code to its parent
 * retained earning through RetainedEarningID and the RetainedEarning navigation property.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.FS.Entities
{
    [Table("fs.RetainedEarningMapping")]
    public class EFRetainedEarningMapping
    {
        public int ID { get; set; }

        public int RetainedEarningID { get; set; }

        public string Entity { get; set; }

        public string AccountCode { get; set; }

        public virtual EFRetainedEarning RetainedEarning { get; set; }
    }
}
