using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// A code within a dimension that a rebate is limited to. Both code and dimension must be
    /// present. A failed check reports the key REQUIRED_PROPERTY rather than a message.
    /// </summary>
    public class Inclusion : IRebateRestriction
    {
        /// <summary>
        /// The specific code that will be included.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string BasedOnCode { get; set; }

        /// <summary>
        /// The dimension that will have a <see cref="BasedOnCode" />.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string BasedOnDimension { get; set; }

        /// <summary>
        /// The ID of the inclusion row in the database.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// The ID of the rebate in the database.
        /// </summary>
        public int RebateID { get; set; }
    }
}
