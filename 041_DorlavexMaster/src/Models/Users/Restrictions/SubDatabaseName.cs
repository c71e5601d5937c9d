using Vogen;

namespace Dorlavex.Master.Models.Users.Restrictions;

/// <summary>
/// The name of a sub-database a user is assigned to.
/// </summary>
[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
public readonly partial struct SubDatabaseName
{
}
