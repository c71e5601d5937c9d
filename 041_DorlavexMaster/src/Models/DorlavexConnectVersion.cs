#nullable enable

using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Dorlavex.Master.Models
{
    /// <summary>
    /// A DorlavexConnect is an immutable snapshot of a Bundle at a particular point in history
    ///
    /// It combines the history of all runnable dorlavex-connect bundles over time.
    /// </summary>
    /// <seealso cref="DorlavexConnectBundle" />
    public class DorlavexConnectVersion
    {
        /// <summary>
        /// One immutable snapshot of a connector bundle.
        /// </summary>
        public int ID { get; set; }

        [Required]
        public int DorlavexConnectID { get; set; }

        /// <summary>
        /// Per-connector version number.
        /// </summary>
        [Required]
        public int Version { get; set; }

        /// <summary>
        /// Null for the first version.
        /// </summary>
        public int? PreviousVersionID { get; set; }

        [MaxLength(250)]
        public string? Comment { get; set; }

        [Required]
        public DateTimeOffset ModifiedAt { get; set; }

        /// <summary>
        /// Left out of JSON; ModifiedByName is what clients see.
        /// </summary>
        [JsonIgnore]
        public int? ModifiedBy { get; set; }
        public string? ModifiedByName { get; set; }

        /// <summary>
        /// Channel and Bundle are capped at 32 characters; Branch is capped at 128.
        /// </summary>
        [Required]
        [MaxLength(32)]
        public string Channel { get; set; } = null!;

        [Required]
        [MaxLength(128)]
        public string Branch { get; set; } = null!;

        /// <summary>
        /// Virtual, so a subclass can override it.
        /// </summary>
        [Required]
        [MaxLength(32)]
        public virtual string Bundle { get; set; } = null!;

        /// <summary>
        /// <para>This is specified as a string instead of JToken to match the DB column type</para>
        /// </summary>
        [Required]
        public string Configuration { get; set; } = null!;

        /// <summary>
        /// <para>Note: This is currently allowed to be null.</para>
        /// <para>This is specified as a string instead of JToken to match the DB column type.</para>
        /// </summary>
        public string? Parameters { get; set; }
    }
}
