using Dorlavex.FluentSql.Expression.Operations;

namespace Dorlavex.FluentSql.Variables
{
    public partial class DeclareStatementAssigned
    {
        /// <summary>
        /// The variable set to its initial value, as "@name = value" in a select list.
        /// </summary>
        public AssignmentExpression AssignmentExpression => Identifier.EqualTo(_expression.Value);
    }
}
