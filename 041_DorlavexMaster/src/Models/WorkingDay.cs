/*
 * Links one day and an optional decimal value to a calendar by the calendar's ID.
 */
using Shared;

using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class WorkingDay
    {
        public int CalendarID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTime Day { get; set; }

        public int ID { get; set; }

        public decimal? Value { get; set; }

    }

}
