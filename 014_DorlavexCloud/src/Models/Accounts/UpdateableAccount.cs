/*
 * Holds optional account fields for an update, each limited by a data annotation that reports a
 * coded message.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Cloud.Models.Accounts
{
    public class UpdateableAccount
    {
        [StringLength(20, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? CRMID { get; set; }

        [StringLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? DebtorID { get; set; }

        /// <summary>
        /// Zero passes, and null skips the check.
        /// </summary>
        [Range(0, int.MaxValue, ErrorMessage = "MUST_BE_GREATER_THAN:{0}")]
        public int? OrganisationID { get; set; }
    }
}
