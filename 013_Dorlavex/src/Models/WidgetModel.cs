/*
 * Holds the form data for a query widget placed on a dashboard, validated through data
 * annotations. Name is required and limited to 50 characters, and Description is optional up to
 * 250. Both use the character pattern shared with DashboardModel and UrlWidgetModel.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Models
{
    public class WidgetModel
    {

        [RegularExpression("^(([\\w\\*\\#\\?\\$\\()\\@\\,\\/\\-\\ '])|[A-Za-z0-9#*?$()@,-]|[_]|w|\\.|)+", ErrorMessage = "Description can not contain special characters.")]
        [StringLength(250, ErrorMessage = "Description can not be longer than 250 characters.")]

        public string Description { get; set; }
        public int ID { get; set; }
        public bool IsFilterable { get; set; }
        public int LineID { get; set; }
        /// <summary>
        /// An int, not a bool, so it holds a number rather than an on/off flag.
        /// </summary>
        public int LinkToDashboard { get; set; }
        [Required(ErrorMessage = "Name is required.")]
        [RegularExpression("^(([\\w\\*\\#\\?\\$\\()\\@\\,\\/\\-\\ '])|[A-Za-z0-9#*?$()@,-]|[_]|w|\\.|)+", ErrorMessage = "Name can not contain special characters.")]
        [StringLength(50, ErrorMessage = "Name can not be longer than 50 characters.")]
        public string Name { get; set; }
        public int Position { get; set; }
    }
}
