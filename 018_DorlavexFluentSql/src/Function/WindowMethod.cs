/*
 * Offers static factories for the methods a window call can apply, each returning a new concrete
 * method object. By default a method reports no child elements unless a subclass overrides
 * Children.
 */
namespace Dorlavex.FluentSql.Function
{
    using CSharpFunctionalExtensions;
    using System.Collections.Generic;
    using System.Linq;
    using Dorlavex.FluentSql.Expression;

    internal abstract class WindowMethod : ISQLElement
    {
        public static WindowMethod FirstValue(Maybe<SQLExpression> expression)
        {
            return new FirstValueMethod(expression);
        }

        /// <summary>
        /// These properties build a new instance on every read.
        /// </summary>
        public static WindowMethod RowNumber => new RowNumberMethod();

        public static WindowMethod Rank => new RankMethod();

        public static WindowMethod DenseRank => new DenseRankMethod();

        public static WindowMethod NTile(Dorlavex.FluentSql.Expression.SQLExpression groups)
        {
            return new NTileMethod(groups);
        }

        public abstract string SQL { get; }

        public virtual IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
    }
}
