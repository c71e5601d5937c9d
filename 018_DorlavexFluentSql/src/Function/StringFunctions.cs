/*
 * Expression nodes for scalar string functions. An abstract base stores the one expression a
 * function reads and reports it as its only child, and each subclass renders its own call text
 * from that child's SQL. CharIndexFunction adds a value to find and an optional start position,
 * and lists its children in the same order as its arguments.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Expression.Literal;

namespace Dorlavex.FluentSql.Function
{
    /// <summary>
    /// The constructor is internal, so only types in this assembly can derive from this class.
    /// </summary>
    public abstract class StringFunction : ScalarFunction
    {
        protected readonly SQLExpression _stringExpression;

        internal StringFunction(SQLExpression expression)
        {
            _stringExpression = expression;
        }

        /// <summary>
        /// Yields exactly the stored expression. A subclass with more arguments must override this,
        /// as CharIndexFunction does, or its extra arguments go unlisted.
        /// </summary>
        public override IEnumerable<ISQLElement> Children
        {
            get { yield return _stringExpression; }
        }
    }

    public class AsciiFunction : StringFunction
    {
        internal AsciiFunction(SQLExpression expression) : base(expression)
        {
        }

        public override string SQL => $"ASCII({_stringExpression.SQL})";
    }

    public class CharFunction : StringFunction
    {
        internal CharFunction(SQLExpression expression) : base(expression)
        {
        }

        public override string SQL => $"CHAR({_stringExpression.SQL})";
    }

    public class CharIndexFunction : StringFunction
    {
        private readonly SQLExpression _findExpression;
        private readonly Maybe<SQLExpression> _start;

        /// <summary>
        /// An int start is turned into a literal expression through Map, and None stays None. For
        /// example, a start of 5 becomes a Maybe holding 5.Literal().
        /// </summary>
        internal CharIndexFunction(SQLExpression findExpression, SQLExpression searchExpression, Maybe<int> start) : base(
            searchExpression)
        {
            _findExpression = findExpression;
            _start = start.Map(n => n.Literal());
        }

        /// <summary>
        /// This form takes a start that is already an expression, so a column or computed value can
        /// be used.
        /// </summary>
        internal CharIndexFunction(SQLExpression findExpression, SQLExpression searchExpression, Maybe<SQLExpression> start) : base(
            searchExpression)
        {
            _findExpression = findExpression;
            _start = start;
        }
        /// <summary>
        /// Arguments follow the order find, search, start. The start's SQL is passed on as a Maybe
        /// rather than unwrapped.
        /// </summary>
        public override string SQL => $"CHARINDEX({ChooseArguments(_findExpression.SQL, _stringExpression.SQL, _start.Map(expr => expr.SQL))})";

        /// <summary>
        /// The order mirrors the SQL arguments, and the start is yielded only when present.
        /// </summary>
        public override IEnumerable<ISQLElement> Children { get
            {
                yield return _findExpression;
                yield return _stringExpression;

                if (_start.HasValue)
                    yield return _start.Value;
            }
        }
    }
}
