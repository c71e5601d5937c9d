/*
 * Stores one user's format string, visibility and optional sequence for a named measure in a
 * database, with navigation properties Databas and User.
 */
namespace Dorlavex.Models.Master
{
    using System;

    public class UserMeasureFormatting
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int DatabaseID { get; set; }
        public string Measure { get; set; }
        public string FormatString { get; set; }
        public bool IsVisible { get; set; }
        public Nullable<int> Sequence { get; set; }

        public virtual Database Databas { get; set; }
        public virtual User User { get; set; }
    }
}
