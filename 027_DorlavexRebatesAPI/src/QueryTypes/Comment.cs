/*
 * Exposes a rule comment to GraphQL, renaming the stored DateAdded and AddedBy values to Timestamp
 * and AuthorUsername.
 */
using System;

using GraphQL.Types;

namespace Dorlavex.Rebates.API.QueryTypes
{
  public class Comment : ObjectGraphType<Domain.Entities.Comment>
  {
    public Comment()
    {
      Field(x => x.Id);
      Field(x => x.RuleId);
      Field(x => x.Body);
      Field<DateTime>("Timestamp", x => x.DateAdded);
      Field<string>("AuthorUsername", x => x.AddedBy);
    }
  }
}
