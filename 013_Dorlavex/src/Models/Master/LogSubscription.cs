/*
 * Logs one subscription delivery: when, user, database, favourite or dashboard name, export type,
 * email, attachment size, whether it was sent, and any error.
 */
namespace Dorlavex.Models.Master
{
    using System;

    public partial class LogSubscription
    {
        public LogSubscription()
        {
        }

        public int ID { get; set; }
        public System.DateTime Moment { get; set; }
        public string Username { get; set; }
        public string Database { get; set; }
        public string Favourite { get; set; }
        public string ExportType { get; set; }
        public string Email { get; set; }
        public int AttachmentSize { get; set; }
        public bool HasSent { get; set; }
        public string Error { get; set; }
        /// <summary>
        /// SubscribeID is a plain integer here, with no navigation property.
        /// </summary>
        public int SubscribeID { get; set; }
        public string Dashboard { get; set; }
    }
}
