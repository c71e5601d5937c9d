/*
 * Exposes a group to GraphQL, publishing its ID and SetupID as Id and ProjectId.
 */
using GraphQL.Types;

using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.API.QueryTypes
{
  public sealed class GroupType : ObjectGraphType<Group>
  {
    public GroupType()
    {
      Field<int>("Id", x => x.ID);
      Field(x => x.Description);
      Field<int>("ProjectId", x => x.SetupID);
    }
  }
}
