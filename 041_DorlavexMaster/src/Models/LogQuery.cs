/*
 * Query log entry recording the database and its name, chart, dimension, kind, mode, period, type,
 * selections, elapsed time, moment and user name. DatabaseName, Mode, Type and Username are
 * required. Dimension and Selections carry no length limit, while DatabaseName allows 150
 * characters, Chart 100, and the other short text fields 50.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// LogQuery table
    /// </summary>
    public class LogQuery
    {
        [MaxLength(100, ErrorMessage="MAX_LENGTH:{1}")]
        public string Chart { get; set; }

        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Database { get; set; }

        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        [MaxLength(150, ErrorMessage="MAX_LENGTH:{1}")]
        public string DatabaseName { get; set; }

        public string Dimension { get; set; }

        public int ID { get; set; }

        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Kind { get; set; }

        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Mode { get; set; }

        public DateTime Moment { get; set; }

        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Period { get; set; }

        public string Selections { get; set; }

        public int Time { get; set; }

        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Type { get; set; }

        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Username { get; set; }
    }
}
