using Vogen;

namespace Dorlavex.Master.Models.Users.Restrictions;

/// <summary>
/// A value of a dimension property that a filter condition compares with.
/// </summary>
[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
public readonly partial struct PropertyValue
{
}
