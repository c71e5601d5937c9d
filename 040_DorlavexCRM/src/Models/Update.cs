/*
 * Scheduled update with a job ID, status, type, next run time and modifier audit fields.
 * ScheduleJSON has no field of its own: it reads from and writes to Schedule.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Dorlavex.Identity;
using Shared.Models;

namespace Dorlavex.CRM.Models
{
    public class Update
    {
        public int ID { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string JobID { get; set; }

        [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
        public int ModifiedByID { get; set; }

        public DateTime ModifiedOn { get; set; }

        public DateTime? NextRun { get; set; }

        public UpdateSchedule Schedule { get; set; }

        /// <summary>
        /// Getting returns null when Schedule is null, and setting null or blank text clears
        /// Schedule. Newtonsoft writes both properties, so when JSON is read back, whichever of the
        /// two comes later sets Schedule.
        /// </summary>
        public string ScheduleJSON
        {
            get => Schedule?.ToJson();
            set => Schedule = UpdateSchedule.FromJson(value);
        }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(100, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Status { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Type { get; set; }
    }
}
