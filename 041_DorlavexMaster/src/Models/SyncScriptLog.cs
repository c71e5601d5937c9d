/*
 * Logs one sync script run by its script ID: start, end, integer Duration, and Result and Output
 * text.
 */
using System;

namespace Dorlavex.Master.Models
{
    public class SyncScriptLog
    {
        public int ID { get; set; }
        public int SyncScriptID { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public int Duration { get; set; }
        public string Result { get; set; }
        public string Output { get; set; }
    }
}
