using System.Collections.Generic;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Validation
{
    /// <summary>
    /// Checks a calculation row's formula: that it parses and evaluates, and that what it refers to exists.
    /// </summary>
    public interface IExpressionValidator
    {
        bool ExpressionSyntaxIsValid(StatementDetail statementDetail);

        bool ExpressionIdentifiersExist(StatementDetail statementDetail, IEnumerable<StatementDetail> otherStatementDetails);
    }
}
