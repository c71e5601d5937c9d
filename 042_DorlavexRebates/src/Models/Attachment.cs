/*
 * Describes a file attachment belonging to a rebate as a plain model whose validation attributes
 * carry message keys rather than text: REQUIRED_PROPERTY, or MAX_LENGTH:{1}, where {1} receives
 * the attribute's limit, so Name allows 320 characters.
 */
using System;

using System.ComponentModel.DataAnnotations;


namespace Dorlavex.Rebates.Models
{
    public class Attachment
    {
        #region Properties

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Name { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public int RebateID { get; set; }


        [MaxLength(100, ErrorMessage = "MAX_LENGTH:{1}")]
        public string CreatedBy { get; set; }


        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Data is nullable, so an attachment can exist without its bytes.
        /// </summary>
        public byte[]? Data { get; set; }


        [MaxLength(1000, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Description { get; set; }

        [MaxLength(100, ErrorMessage = "MAX_LENGTH:{1}")]
        public string FileName { get; set; }


        public int ID { get; set; }


        #endregion
    }
}
