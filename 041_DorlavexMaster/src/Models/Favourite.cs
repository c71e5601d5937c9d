/*
 * Describes a favourite with a name, description, report procedure, XML body, ordering and
 * solution links, plus the users and folders it is shared with. It implements IExternalAccessible
 * through an ExternalID with an optional expiry. Validation failures report error keys such as
 * REQUIRED_PROPERTY or MAX_LENGTH rather than prose messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// Favourite
    /// </summary>
    public class Favourite : IExternalAccessible
    {
        public int DatabaseID { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// RegularExpressionAttribute needs the whole value to match, so ExternalID may hold only
        /// digits and the listed lowercase consonants (no vowels, no y), and StringLength fixes it
        /// at exactly 32 characters; a null value passes both checks.
        /// </summary>
        [RegularExpression(@"[0123456789bcdfghjklmnpqrstvwxz]*")]
        [StringLength(32, MinimumLength=32, ErrorMessage="MUST_BE_32_CHARACTERS_LONG")]
        public string ExternalID { get; set; }

        public DateTime? ExternalIDExpiresOn { get; set; }

        public int ID { get; set; }

        public DateTime ModifiedOn { get; set; }

        [StringLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        [Required(ErrorMessage="REQUIRED_PROPERTY")]
        public string Name { get; set; }

        /// <summary>
        /// JSON reads and writes of OwnerID go through GlobalIdentifierNullableConverter for UserId
        /// instead of the plain integer form.
        /// </summary>
        [JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
        public int? OwnerID { get; set; }

        public string ReportProcedure { get; set; }

        public int? Sequence { get; set; }

        public int? SolutionID { get; set; }

        [MaxLength(50, ErrorMessage="MAX_LENGTH:{1}")]
        public string SolutionItemIdentifier { get; set; }

        public string Xml { get; set; }

        public IEnumerable<User> SharedUsers { get; set; }

        public IEnumerable<Folder> SharedFolders { get; set; }

        /// <summary>
        /// Json.NET calls ShouldSerialize methods by naming convention, so Xml is left out of
        /// serialized output when it is null, empty or whitespace.
        /// </summary>
        public bool ShouldSerializeXml()
        {
            return !string.IsNullOrWhiteSpace(Xml);
        }
    }
}
