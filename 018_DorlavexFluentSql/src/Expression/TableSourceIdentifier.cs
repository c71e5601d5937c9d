/*
 * An identifier that can serve as a table source and that starts joins with itself as the left
 * side.
 */
using CSharpFunctionalExtensions;

using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.Expression {
    public class TableSourceIdentifier : Identifier, ITableSource {
        protected TableSourceIdentifier(string identifier) : base(identifier) { }

        /// <summary>
        /// The implicit conversion reads Value on the validation result, which throws when the name
        /// fails validation; Create returns the error as a result instead.
        /// </summary>
        public static implicit operator TableSourceIdentifier(string identifier) =>
            Create(identifier).Value;

        public static IResult<TableSourceIdentifier, Error> Create(string identifier) =>
            Validate(identifier)
                .Map(i => new TableSourceIdentifier(i));

        public JoinExpression InnerJoin(ITableSource rightOperand) =>
            new JoinExpression(this, JoinOperator.Inner, rightOperand);

        public JoinExpression LeftJoin(ITableSource rightOperand) =>
            new JoinExpression(this, JoinOperator.Left, rightOperand);

        public JoinExpression RightJoin(ITableSource rightOperand) =>
            new JoinExpression(this, JoinOperator.Right, rightOperand);

        public JoinExpression FullJoin(ITableSource rightOperand) =>
            new JoinExpression(this, JoinOperator.Full, rightOperand);

        /// <summary>
        /// When used as a table source, the name renders as the same text as its SQL.
        /// </summary>
        public string TableSourceSQL => SQL;
    }
}
