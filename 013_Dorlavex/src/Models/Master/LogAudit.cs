/*
 * Stores one audit entry: its moment, the administrator and username, the type and action, and a
 * database and field with its From and To values.
 */
namespace Dorlavex.Models.Master
{
    using System;

    public partial class LogAudit
    {
        public LogAudit()
        {
        }

        public int ID { get; set; }
        public System.DateTime Moment { get; set; }
        public string Administrator { get; set; }
        public string Username { get; set; }
        public string Type { get; set; }
        public string Action { get; set; }
        public string Database { get; set; }
        public string Field { get; set; }
        public string From { get; set; }
        public string To { get; set; }
    }
}
