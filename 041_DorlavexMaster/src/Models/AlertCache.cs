/*
 * Holds one cached alert for a user and a favourite: when it happened, a status of at most 50
 * characters and a value of at most 250.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class AlertCache
    {
        public int FavouriteID { get; set; }

        public int ID { get; set; }

        public DateTime Moment { get; set; }

        /// <summary>
        /// The {1} placeholder is filled by MaxLengthAttribute with the limit, so a too-long Status
        /// fails with "MAX_LENGTH:50".
        /// </summary>
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Status { get; set; }

        public int UserID { get; set; }

        [MaxLength(250, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Value { get; set; }

    }
}
