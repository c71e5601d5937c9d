/*
 * A dated comment by a user, attached by nullable ID to a dashboard or a favourite, with required
 * text and an optional payload.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    public class Comment
    {
        public int CreatedByID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public DateTime CreatedOn { get; set; }

        public int? DashboardID { get; set; }

        public int? FavouriteID { get; set; }

        public int ID { get; set; }

        public string Payload { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Text { get; set; }
    }
}
