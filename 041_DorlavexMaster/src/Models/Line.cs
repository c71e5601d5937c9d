/*
 * Line belonging to a dashboard, with a position, a description, and name and display text each
 * limited to 50 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Line table
    /// </summary>
    public class Line
    {
        public int DashboardID { get; set; }

        public string Description { get; set; }

        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Display { get; set; }

        public int ID { get; set; }

        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Name { get; set; }

        public int Position { get; set; }
    }
}
