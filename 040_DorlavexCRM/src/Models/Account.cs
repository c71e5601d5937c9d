using System.ComponentModel.DataAnnotations;

namespace Dorlavex.CRM.Models
{
    /// <summary>
    /// Represents an Account.
    /// </summary>
    public class Account : BaseContact
    {
        /// <summary>
        /// Gets or sets the Location of the Account.
        /// </summary>
        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the Number of the Account.
        /// </summary>
        [MaxLength(320, ErrorMessage = "MAX_LENGTH:{1}")]
        public string Number { get; set; }

        /// <summary>
        /// Gets or sets the PaymentStatusID of the Account.
        /// </summary>
        public int? PaymentStatusID { get; set; }
    }
}
