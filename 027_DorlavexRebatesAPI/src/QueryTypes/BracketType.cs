/*
 * Maps a rebate bracket onto a GraphQL object type whose six fields are all decimals.
 */
using GraphQL.Types;

using Dorlavex.Rebates.Domain.Entities;

namespace Dorlavex.Rebates.API.QueryTypes
{
  public sealed class BracketType : ObjectGraphType<Bracket>
  {
    public BracketType()
    {
      // The false argument makes each field non-null, and the decimal graph type is given
      // explicitly.
      Field(x => x.Percentage, false, typeof(DecimalGraphType));
      Field(x => x.AmountFrom, false, typeof(DecimalGraphType));
      Field(x => x.AmountTo, false, typeof(DecimalGraphType));
      Field(x => x.FixedAmount, false, typeof(DecimalGraphType));
      Field(x => x.PercentageGrowthFrom, false, typeof(DecimalGraphType));
      Field(x => x.PercentageGrowthTo, false, typeof(DecimalGraphType));
    }
  }
}
