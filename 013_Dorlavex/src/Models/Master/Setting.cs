/*
 * A stored name/value setting that can belong to a user, a database, both or neither. It carries a
 * salt and an encryption flag for its value, plus who changed it, when and why, and it implements
 * ISetting.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Dorlavex.Master.Helpers.Settings;

namespace Dorlavex.Models.Master
{
    public class Setting : ISetting
    {
        public int ID { get; set; }
        public int? UserID { get; set; }
        public int? DatabaseID { get; set; }

        public string Name { get; set; }
        public string Value { get; set; }
        public DateTime ModifiedOn { get; set; }

        public string Salt { get; set; }
        public bool IsEncrypted { get; set; }

        public string ChangedBy { get; set; }
        public string Comment { get; set; }

        public virtual Database Databas { get; set; }
        public virtual User User { get; set; }
    }
}
