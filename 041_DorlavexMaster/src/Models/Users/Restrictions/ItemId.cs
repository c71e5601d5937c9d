using Vogen;

namespace Dorlavex.Master.Models.Users.Restrictions;

/// <summary>
/// A dimension's, measure's or stream's id in the database metadata.
/// </summary>
[ValueObject(typeof(int), conversions: Conversions.NewtonsoftJson)]
public readonly partial struct ItemId
{
}
