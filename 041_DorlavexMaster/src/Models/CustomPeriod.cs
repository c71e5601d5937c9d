/*
 * One named period of a custom period type within a custom year, bounded by start and end moments.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class CustomPeriod
    {
        public int CustomPeriodTypeID { get; set; }

        public int CustomYear { get; set; }

        public DateTime EndAt { get; set; }

        public int ID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Name { get; set; }

        public DateTime StartAt { get; set; }

        /// <summary>
        /// Formats as "Name (StartAt - EndAt)", with both dates in the current culture's default
        /// DateTime format.
        /// </summary>
        public override string ToString() => $"{Name} ({StartAt} - {EndAt})";
    }
}
