/*
 * Models one table column and renders it as SQL text. Each constraint method returns a new
 * definition built from an extended constraint collection, so the current definition is never
 * changed and can be reused. The extension class lets the same calls be chained on an IResult
 * through Bind. Its generic ToSQLOrError turns a failed chain into a SQL comment holding the error
 * message.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Function;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.DataDefinition
{
    public class ColumnDefinition : ISQLElement
    {
        /// <summary>
        /// Wraps a new column with no identity and no constraints in a success result, which is the
        /// starting point for the chained extension methods.
        /// </summary>
        internal static IResult<ColumnDefinition, Error> Create(Identifier identifier, IDataType dataType)
        {
            return (Result<ColumnDefinition, Error>)new ColumnDefinition(identifier, dataType);
        }

        protected readonly Identifier _identifier;
        protected readonly IDataType _dataType;
        protected readonly Maybe<Identity> _identity;
        protected readonly ColumnConstraints _constraints;

        internal ColumnDefinition(Identifier identifier, IDataType dataType)
            : this(identifier, dataType, Maybe<Identity>.None, new ColumnConstraints())
        {
        }

        internal ColumnDefinition(Identifier identifier, IDataType dataType, Maybe<Identity> identity, ColumnConstraints constraints)
        {
            _identifier = identifier;
            _dataType = dataType;
            _identity = identity;
            _constraints = constraints;
        }


        /// <summary>
        /// Each constraint method passes the new constraint to the collection's With. From the
        /// collection that results, it builds a definition that keeps the identifier, data type and
        /// identity.
        /// </summary>
        public IResult<ColumnDefinition, Error> Null()
        {
            return _constraints.With(new NullableConstraint()).Map(cc => new ColumnDefinition(_identifier, _dataType, _identity, cc));
        }

        public IResult<ColumnDefinition, Error> NotNull()
        {
            return _constraints.With(new NullableConstraint(false)).Map(cc => new ColumnDefinition(_identifier, _dataType, _identity, cc));
        }

        public IResult<ColumnDefinition, Error> PrimaryKey()
        {
            // Adds NullableConstraint(false), the same constraint NotNull adds, together with the
            // primary key constraint. A primary key column therefore carries it without a separate
            // NotNull call.
            return _constraints.With(new NullableConstraint(false), new PrimaryKeyColumnConstraint()).Map(cc => new ColumnDefinition(_identifier, _dataType, _identity, cc));
        }

        public IResult<ColumnDefinition, Error> References(Column column)
        {
            return _constraints.With(new ForeignKeyColumnConstraint(column)).Map(cc => new ColumnDefinition(_identifier, _dataType, _identity, cc));
        }

        public IResult<ColumnDefinition, Error> Default(SQLExpression expression)
        {
            return _constraints.With(new DefaultConstraint(expression)).Map(cc => new ColumnDefinition(_identifier, _dataType, _identity, cc));
        }

        public string SQL
        {
            get
            {
                // Constraints are joined by single spaces into one optional piece. The piece stays
                // absent when there are none.
                var constraintsPart = _constraints.Any()
                    ? Maybe.From(string.Join(" ", _constraints.Select(c => c.SQL)))
                    : Maybe<string>.None;

                // The pieces are ordered as identifier and type, then identity, then constraints,
                // and only the present ones are joined with single spaces. Example: an identity
                // and two constraints give the identifier SQL, type SQL, identity SQL and both
                // constraint SQLs.
                var parts = new List<Maybe<string>> { $"{_identifier.SQL} {_dataType.SQL}", _identity.Map(i => i.SQL), constraintsPart }.Choose();
                return string.Join(" ", parts) ?? "";
            }
        }

        public string ToSQLOrError()
        {
            return SQL;
        }

        /// <summary>
        /// Yields children in the same order as the SQL text: identifier, data type, the identity
        /// only when present, then each constraint.
        /// </summary>
        public IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _identifier;
                yield return _dataType;
                foreach (var item in _identity.Map(i => new List<ISQLElement> { i }).GetValueOrDefault(new List<ISQLElement>()))
                {
                    yield return item;
                }

                foreach (var constraint in _constraints)
                {
                    yield return constraint;
                }
            }
        }
    }

    public static class ColumnDefinitionResultExtensions
    {
        /// <summary>
        /// Each extension forwards to the instance method through Bind, so
        /// Create(...).NotNull().Default(expr) chains without unwrapping between steps.
        /// </summary>
        public static IResult<ColumnDefinition, Error> Null(this IResult<ColumnDefinition, Error> result)
        {
            return result.Bind(r => r.Null());
        }

        public static IResult<ColumnDefinition, Error> NotNull(this IResult<ColumnDefinition, Error> result)
        {
            return result.Bind(r => r.NotNull());
        }

        public static IResult<ColumnDefinition, Error> PrimaryKey(this IResult<ColumnDefinition, Error> result)
        {
            return result.Bind(r => r.PrimaryKey());
        }

        public static IResult<ColumnDefinition, Error> References(this IResult<ColumnDefinition, Error> result, Column column)
        {
            return result.Bind(r => r.References(column));
        }

        public static IResult<ColumnDefinition, Error> Default(this IResult<ColumnDefinition, Error> result, SQLExpression expression)
        {
            return result.Bind(r => r.Default(expression));
        }

        /// <summary>
        /// A failed result renders as "-- SQL Error: " plus the error's message, so both outcomes
        /// produce text.
        /// </summary>
        public static string ToSQLOrError<T>(this IResult<T, Error> result)
            where T : ColumnDefinition
        {
            return result.IsSuccess
                ? result.Value.ToSQLOrError()
                : $"-- SQL Error: {result.Error.Message}";
        }
    }
}
