/*
 * Models declaring a SQL variable and assigning to it later. DeclareStatementCore renders DECLARE
 * name AS type, adding = and the expression when an initial value exists. DeclareStatement has no
 * initial value, and its EqualTo returns a DeclareStatementAssigned that carries one. SetEqualTo
 * on either yields a SetStatement for the same variable. Implicit conversions let a declaration
 * stand in for its variable name as an expression or, once assigned, for a select-list expression.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Function;
using Dorlavex.FluentSql.Query;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.Variables
{
    public class DeclareStatement : DeclareStatementCore
    {
        internal DeclareStatement(VariableName identifier, IDataType dataType)
            : base(identifier, dataType, Maybe<SQLExpression>.None)
        {
        }

        /// <summary>
        /// Passes this declaration's name and type unchanged, so only the initial value differs.
        /// </summary>
        public DeclareStatementAssigned EqualTo(SQLExpression expression) => new DeclareStatementAssigned(Identifier, _dataType, expression);
    }

    public partial class DeclareStatementAssigned : DeclareStatementCore
    {
        public DeclareStatementAssigned(VariableName identifier, IDataType dataType, SQLExpression expression)
            : base(identifier, dataType, expression)
        {
        }

        public static implicit operator SelectListExpression(DeclareStatementAssigned declaration) => declaration.AssignmentExpression;
    }

    public abstract class DeclareStatementCore : ISQLElement
    {
        internal readonly VariableName Identifier;
        protected readonly IDataType _dataType;
        protected readonly Maybe<SQLExpression> _expression;

        internal DeclareStatementCore(VariableName identifier, IDataType dataType, Maybe<SQLExpression> initialValue)
        {
            Identifier = identifier;
            _dataType = dataType;
            _expression = initialValue;
        }

        public SetStatement SetEqualTo(SQLExpression expression) => new SetStatement(Identifier, expression);

        public string SQL =>
            string.Join(" ",
                new List<Maybe<string>>
                {
                        $"DECLARE {Identifier} AS {_dataType.SQL}",
                        _expression.Map(v => $"= {v.SQL}")
                }
                .Choose())
              ?? "";
        /// <summary>
        /// Appends a semicolon to the rendered SQL; there is no error branch.
        /// </summary>
        public string ToSQLOrError() => SQL + ";";

        /// <summary>
        /// Children are the data type and then the initial value when present; the variable name is
        /// not listed, unlike in SetStatement.
        /// </summary>
        public IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _dataType;
                if (_expression.HasValue)
                {
                    yield return _expression.Value;
                }
            }
        }

        /// <summary>
        /// Converting yields the variable name, so a declaration can be used directly where an
        /// expression is expected.
        /// </summary>
        public static implicit operator SQLExpression(DeclareStatementCore declaration) => declaration.Identifier;
    }

    public class SetStatement : ISQLElement
    {
        private readonly VariableName _identifier;
        private readonly SQLExpression _expression;

        internal SetStatement(VariableName identifier, SQLExpression expression)
        {
            _identifier = identifier;
            _expression = expression;
        }

        public string SQL => $"SET {_identifier} = {_expression.SQL}";
        public string ToSQLOrError() => SQL+ ";";

        public IEnumerable<ISQLElement> Children
        {
            get
            {
                yield return _identifier;
                yield return _expression;
            }
        }
    }
}
