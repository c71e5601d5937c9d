/*
 * One log entry with a title, type and detail; Moment is kept as a string rather than a parsed
 * date.
 */
using System;

namespace Dorlavex.Master.Models
{
    public class CubeLogLine
    {      
        public string Detail { get; set; }

        public int ID { get; set; }

        public string Moment { get; set; }

        public string Title { get; set; }

        public string Type { get; set; } 
    }
}
