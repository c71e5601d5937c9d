using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// A named seasonal calendar. Only Name is required. Data carries no validation attribute and
    /// may be null.
    /// </summary>
    public class SeasonalCalendar
    {
        /// <summary>
        /// A calendar holds one percentage for each month.
        /// </summary>
        public const int NUMBER_OF_MONTHS = 12;

        /// <summary>
        /// The underlying calendar data the seasonal calendar falls under.
        /// </summary>
        public CalendarData Data { get; set; }

        /// <summary>
        /// A description for the seasonal calendar
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The ID of the seasonal calendar
        /// </summary>
        /// <remarks>Primary Key</remarks>
        public int ID { get; set; }

        /// <summary>
        /// The name of the seasonal calendar to be used for display and EDM under Dorlavex
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string Name { get; set; }
    }
}
