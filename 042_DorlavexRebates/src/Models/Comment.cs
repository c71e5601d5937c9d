using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// A note on a rebate, with its text, the date it was added and who added it.
    /// </summary>
    public class Comment
    {
        public int ID { get; set; }

        /// <summary>
        /// rebate id of the comment.
        /// </summary>
        [Required]
        public int RebateID { get; set; }

        /// <summary>
        /// comment of the rebate.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// added date of the comment
        /// </summary>
        public DateTime DateAdded { get; set; }

        /// <summary>
        /// who add this comment
        /// </summary>
        public string AddedBy { get; set; }
    }
}
