using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Dorlavex.Identity;

namespace Dorlavex.Master.Models;

/// <summary>
/// Identity is the ID alone. Equality and hashing ignore every other field, so two dashboards that
/// both still hold the default ID 0 compare equal.
/// </summary>
public class Dashboard : IExternalAccessible, IEquatable<Dashboard>
{
    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    /// <value>
    /// The description.
    /// </value>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    public int ID { get; set; }

    /// <summary>
    /// Gets or sets the external identifier.
    /// </summary>
    /// <value>
    /// The external identifier.
    /// </value>
    [StringLength(32, MinimumLength = 32, ErrorMessage = "MUST_BE_32_CHARACTERS_LONG")]
    [RegularExpression("[0123456789bcdfghjklmnpqrstvwxz]*")]
    public string ExternalID { get; set; }

    /// <summary>
    /// Gets or sets the external identifier expires on.
    /// </summary>
    /// <value>
    /// The external identifier expires on.
    /// </value>
    public DateTime? ExternalIDExpiresOn { get; set; }

    /// <summary>
    /// Gets or sets the modified by identifier.
    /// </summary>
    /// <value>
    /// The modified by identifier.
    /// </value>
    [JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
    public int? ModifiedByID { get; set; }

    /// <summary>
    /// Gets or sets the modified on.
    /// </summary>
    /// <value>
    /// The modified on.
    /// </value>
    public DateTime ModifiedOn { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    [Required(ErrorMessage = "REQUIRED_PROPERTY")]
    [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the owner identifier.
    /// </summary>
    /// <value>
    /// The owner identifier.
    /// </value>
    [JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
    public int? OwnerID { get; set; }

    /// <summary>
    /// Gets or sets the solution identifier.
    /// </summary>
    /// <value>
    /// The solution identifier.
    /// </value>
    public int? SolutionID { get; set; }

    /// <summary>
    /// Gets or sets the solution item identifier.
    /// </summary>
    /// <value>
    /// The solution item identifier.
    /// </value>
    [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
    public string SolutionItemIdentifier { get; set; }

    /// <summary>
    /// Gets or sets the XML.
    /// </summary>
    /// <value>
    /// The XML.
    /// </value>
    public string Xml { get; set; }

    /// <summary>
    /// Gets or sets the shared users.
    /// </summary>
    /// <value>
    /// The shared users.
    /// </value>
    public IEnumerable<User> SharedUsers { get; set; }

    /// <summary>
    /// Gets or sets the shared folders.
    /// </summary>
    /// <value>
    /// The shared folders.
    /// </value>
    public IEnumerable<Folder> SharedFolders { get; set; }

    #region Object Overrides

    public override bool Equals(object obj)
    {
        // A null argument or one of another type becomes null through as, which gives false.
        return Equals(obj as Dashboard);
    }

    public bool Equals(Dashboard other)
    {
        // This != runs through the overloaded operator into EqualityComparer, whose own null
        // checks return before calling back into Equals, so the check does not recurse.
        return other != null &&
               this.ID == other.ID;
    }

    public override int GetHashCode()
    {
        // Hashes only the field Equals compares, so equal instances share a hash. Changing ID on
        // an instance stored in a hash set or used as a dictionary key leaves it under its old
        // hash.
        return HashCode.Combine(this.ID);
    }

    public static bool operator ==(Dashboard left, Dashboard right)
    {
        // Two null operands compare equal. A single null gives false without calling Equals.
        return EqualityComparer<Dashboard>.Default.Equals(left, right);
    }

    public static bool operator !=(Dashboard left, Dashboard right)
    {
        return !(left == right);
    }

    #endregion
}
