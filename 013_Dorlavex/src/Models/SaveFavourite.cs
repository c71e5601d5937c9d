/*
 * Form model for saving a favourite, carrying a name and description with validation attributes, a
 * personal flag, a period, and lists of group and user IDs.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Models
{

    public class SaveFavourite
    {
        #region Public Constructors

        /// <summary>
        /// Starts both ID lists empty, so code reading them gets an empty list rather than null
        /// when none were set.
        /// </summary>
        public SaveFavourite()
        {
            Groups = new List<int>();
            Users = new List<int>();
        }
        #endregion Public Constructors

        #region Public Properties

        [RegularExpression(@"^(([\w\*\#\?\$\()\@\,\/\-\ '])|[A-Za-z0-9#*?$()@,-]|[_]|w|\.|)+", ErrorMessage = "Description can not contain special characters.")]
        public string Description { get; set; }

        public List<int> Groups { get; set; }

        public bool IsPersonal { get; set; }

        /// <summary>
        /// Required, at most 50 characters, and checked against the same pattern as Description.
        /// </summary>
        [RegularExpression(@"^(([\w\*\#\?\$\()\@\,\/\-\ '])|[A-Za-z0-9#*?$()@,-]|[_]|w|\.|)+", ErrorMessage = "Name can not contain special characters.")]
        [Required(ErrorMessage = "Name is required.")]
        [StringLength(50, ErrorMessage = "Name can not be longer than 50 characters.")]
        public string Name { get; set; }

        public int Period { get; set; }

        public List<int> Users { get; set; }

        #endregion Public Properties
    }
}
