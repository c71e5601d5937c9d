/*
 * Models SQL CASE expressions as immutable values that grow one clause at a time.
 * CaseExpressionCore holds the optional input expression, the when clauses and the optional else
 * expression, and renders them. The searched and simple variants extend it, and each WithWhen
 * returns a new instance with one more clause appended, leaving the receiver unchanged. Else ends
 * the chain with a CaseExpressionComplete, which has no WithWhen, so no clause can be added to it.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Dorlavex.FluentSql.Expression
{
    public class CaseExpressionComplete : CaseExpressionCore
    {
        internal CaseExpressionComplete(Maybe<SQLExpression> inputExpression, IEnumerable<WhenClause> whenClauses, Maybe<SQLExpression> elseExpression)
            : base(inputExpression, whenClauses, elseExpression)
        {
        }
    }

    public abstract class CaseExpressionCore : SQLExpression
    {
        protected readonly Maybe<SQLExpression> _inputExpression;
        protected readonly IReadOnlyCollection<WhenClause> _whenClauses;
        protected readonly Maybe<SQLExpression> _elseExpression;

        internal CaseExpressionCore(Maybe<SQLExpression> inputExpression, IEnumerable<WhenClause> whenClauses, Maybe<SQLExpression> elseExpression)
        {
            _inputExpression = inputExpression;
            // The clauses are copied into a read-only list here. A lazy Concat passed in by
            // WithWhen is therefore evaluated once, and later changes to the caller's sequence do
            // not reach this case.
            _whenClauses = whenClauses.ToList().AsReadOnly();
            _elseExpression = elseExpression;
        }

        public override string SQL
        {
            get
            {
                string whenSql = string.Join(" ", _whenClauses.Select(e => e.SQL)) ?? "";

                // Choose keeps only the parts that hold a value. A searched case with clauses W1
                // and W2 and no else renders "CASE W1 W2 END". A simple case with input [x] and
                // else expression E renders "CASE [x] W1 W2 ELSE E END".
                IEnumerable<string> elements = new List<Maybe<string>>()
                {
                    (Maybe<string>)"CASE",
                    _inputExpression.Map(e => e.SQL),
                    whenSql,
                    _elseExpression.Map(e => "ELSE " + e.SQL),
                    (Maybe<string>)"END"
                }.Choose();

                return string.Join(" ", elements) ?? "";
            }
        }

        /// <summary>
        /// Children yields the when clauses first, in order, and then the input and else
        /// expressions when each is present.
        /// </summary>
        public override IEnumerable<ISQLElement> Children
        {
            get
            {
                foreach (var when in _whenClauses)
                {
                    yield return when;
                }

                if (_inputExpression.HasValue)
                {
                    yield return _inputExpression.Value;
                }

                if (_elseExpression.HasValue)
                {
                    yield return _elseExpression.Value;
                }
            }
        }
    }

    /// <summary>
    /// Base for the two variants that can still take clauses. WithWhen returns a case that carries
    /// the receiver's clauses plus the given one.
    /// </summary>
    public abstract class CaseExpressionExtensible : CaseExpressionCore
    {
        internal abstract CaseExpressionCore WithWhen(WhenClause when);

        internal CaseExpressionExtensible(Maybe<SQLExpression> inputExpression, IEnumerable<WhenClause> whenClauses, Maybe<SQLExpression> elseExpression)
            : base(inputExpression, whenClauses, elseExpression)
        {
        }
        
    }

    public class CaseExpressionSearched : CaseExpressionExtensible
    {
        internal CaseExpressionSearched(IEnumerable<WhenClause> whenClauses)
            : base(Maybe.None, whenClauses, Maybe.None)
        {
        }

        public WhenExpression<CaseExpressionSearched> When(Operations.Predicate testExpression)
        {
            return new WhenExpression<CaseExpressionSearched>(this, testExpression);
        }

        internal override CaseExpressionCore WithWhen(WhenClause when)
        {
            return new CaseExpressionSearched(_whenClauses.Concat(new [] { when }));
        }

        /// <summary>
        /// Ends the chain. The clauses pass to a complete case that has no input expression and
        /// takes this default as its ELSE.
        /// </summary>
        public CaseExpressionComplete Else(SQLExpression defaultExpression)
        {
            return new CaseExpressionComplete(Maybe.None, _whenClauses, defaultExpression);
        }
    }

    public class CaseExpressionSimple : CaseExpressionExtensible
    {
        internal CaseExpressionSimple(Maybe<SQLExpression> inputExpression, IEnumerable<WhenClause> whenClauses)
            : base(inputExpression, whenClauses, Maybe.None)
        {
        }

        public WhenExpression<CaseExpressionSimple> When(SQLExpression testExpression)
        {
            return new WhenExpression<CaseExpressionSimple>(this, testExpression);
        }

        internal override CaseExpressionCore WithWhen(WhenClause when)
        {
            // The input expression is carried over, so every clause of a simple case compares
            // against the same value.
            return new CaseExpressionSimple(_inputExpression, _whenClauses.Concat(new[] { when }));
        }

        public CaseExpressionComplete Else(SQLExpression defaultExpression)
        {
            return new CaseExpressionComplete(_inputExpression, _whenClauses, defaultExpression);
        }
    }
}
