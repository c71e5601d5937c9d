/*
 * Links one user to a named file at a given moment.
 */
namespace Dorlavex.Models.Master
{
    using System;

    public partial class Offline
    {
        public Offline()
        {
        }

        public int ID { get; set; }
        public int UserID { get; set; }
        public DateTime Moment { get; set; }
        public string Filename { get; set; }

        public virtual User User { get; set; }
    }
}
