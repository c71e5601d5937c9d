/*
 * Entry points for ranking window functions. Each call hands one WindowMethod to
 * WindowFunctionContext.GetNewContext and returns the context it produces; NTile also passes its
 * group-count expression into the method.
 */
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public static class Ranking
    {
        public static WindowFunctionContext RowNumber() => WindowFunctionContext.GetNewContext(WindowMethod.RowNumber);
        public static WindowFunctionContext Rank() => WindowFunctionContext.GetNewContext(WindowMethod.Rank);
        public static WindowFunctionContext DenseRank() => WindowFunctionContext.GetNewContext(WindowMethod.DenseRank);
        public static WindowFunctionContext NTile(SQLExpression groups) => WindowFunctionContext.GetNewContext(WindowMethod.NTile(groups));
    }
}
