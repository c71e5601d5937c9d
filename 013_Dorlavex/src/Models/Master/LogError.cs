/*
 * Stores one error entry: its moment, type, username, detail text, URL, browser and host name.
 */
namespace Dorlavex.Models.Master
{
    using System;

    public partial class LogError
    {
        public LogError()
        {
        }

        public int ID { get; set; }
        public System.DateTime Moment { get; set; }
        public string Type { get; set; }
        public string Username { get; set; }
        public string Detail { get; set; }
        public string URL { get; set; }
        public string Browser { get; set; }
        public string Hostname { get; set; }
    }
}
