/*
 * Holds the form data for creating or editing a dashboard, validated through data annotations. The
 * constructor gives Groups and Users empty lists, so a new instance never has null collections.
 * Name is required, limited to 50 characters and restricted by a character pattern. Description is
 * optional but follows the same pattern and a 250-character limit.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Models
{
    public class DashboardModel
    {
        public DashboardModel()
        {
            Groups = new List<int>();
            Users = new List<int>();
        }

        /// <summary>
        /// The same pattern is used for Name here and in the widget models, so a change to the
        /// allowed characters must be made in each of them.
        /// </summary>
        [RegularExpression("^(([\\w\\*\\#\\?\\$\\()\\@\\,\\/\\-\\ '])|[A-Za-z0-9#*?$()@,-]|[_]|w|\\.|)+", ErrorMessage = "Description can not contain special characters.")]
        [StringLength(250, ErrorMessage = "Description can not be longer than 250 characters.")]

        public string Description { get; set; }
        public List<int> Groups { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// Nullable, so it can be left unset, unlike the other value-typed properties.
        /// </summary>
        public bool? IsPersonal { get; set; }
        [Required(ErrorMessage = "Name is required.")]
        [RegularExpression("^(([\\w\\*\\#\\?\\$\\()\\@\\,\\/\\-\\ '])|[A-Za-z0-9#*?$()@,-]|[_]|w|\\.|)+", ErrorMessage = "Name can not contain special characters.")]
        [StringLength(50, ErrorMessage = "Name can not be longer than 50 characters.")]
        public string Name { get; set; }
        public List<int> Users { get; set; }
    }
}
