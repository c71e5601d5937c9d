/*
 * Holds the form data for a widget that displays a URL, validated through data annotations. Name
 * is required and limited to 50 characters, and Description is limited to 250. Both use the
 * character pattern shared with the other dashboard models. The URL is limited to 500 characters
 * and must match a pattern that begins with http, https, ftp or ftps followed by "://".
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Models
{
    public class UrlWidgetModel
    {
        [RegularExpression("^(([\\w\\*\\#\\?\\$\\()\\@\\,\\/\\-\\ '])|[A-Za-z0-9#*?$()@,-]|[_]|w|\\.|)+", ErrorMessage = "Description can not contain special characters.")]
        [StringLength(250, ErrorMessage = "Description can not be longer than 250 characters.")]

        public string Description { get; set; }
        public int ID { get; set; }
        public int LineID { get; set; }
        [Required(ErrorMessage = "Name is required.")]
        [RegularExpression("^(([\\w\\*\\#\\?\\$\\()\\@\\,\\/\\-\\ '])|[A-Za-z0-9#*?$()@,-]|[_]|w|\\.|)+", ErrorMessage = "Name can not contain special characters.")]
        [StringLength(50, ErrorMessage = "Name can not be longer than 50 characters.")]
        public string Name { get; set; }
        public int Position { get; set; }
        /// <summary>
        /// RegularExpression accepts a null or empty value, and there is no Required attribute, so
        /// an empty URL passes validation.
        /// </summary>
        [RegularExpression("^(ht|f)tp(s?)\\:\\/\\/[0-9a-zA-Z]([-.\\w]*[0-9a-zA-Z])*(:(0-9)*)*(\\/?)([a-zA-Z0-9\\-\\.\\?\\,\\'\\/\\\\\\+&amp;%\\$#_=]*)?$", ErrorMessage = "Please enter a valid URL.")]
        [StringLength(500, ErrorMessage = "The URL can not be longer than 500 characters.")]
        public string Url { get; set; }
    }
}
