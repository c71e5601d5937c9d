/*
 * Parameter of a custom action with type, title, lookup, order and value; the name must be 1 to 50
 * ASCII letters or digits with no spaces. Value and ValueLength are virtual, so a subclass can
 * hide a secret value while still reporting its length.
 */
using System.ComponentModel.DataAnnotations;



namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Parameter model
    /// </summary>
    public class Parameter
    {
        public int CustomActionID { get; set; }
        
        public int ID { get; set; }

        public bool IsRequired { get; set; }

        public string Lookup { get; set; }

        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        [RegularExpression("^[a-zA-Z0-9]+$", ErrorMessage="MUST_BE_ALPHANUMERIC_WITH_NO_SPACES")]
        public string Name { get; set; }

        public int? Sequence { get; set; }

        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string Title { get; set; }
        
        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        public string Type { get; set; }

        public virtual string Value { get; set; }

        /// <summary>
        /// Null when Value is null; otherwise the character count, for example "abc" gives 3.
        /// </summary>
        public virtual int? ValueLength => this.Value?.Length;

        /// <summary>
        /// Exact, case-sensitive comparison: only "Secret" counts, not "secret".
        /// </summary>
        public bool IsSecret => this.Type == "Secret";
    }
}
