/*
 * One named boolean flag of a profile; Profile reads and writes these rows by Name through its
 * indexer.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Models.Master
{
    public class ProfileSetting
    {
        public int ID { get; set; }
        public int? ProfileID { get; set; }
        public string Name { get; set; }
        public bool Value { get; set; }

        public virtual Profile Profile { get; set; }
    }
}
