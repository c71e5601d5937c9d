/*
 * Checks the formulas of calculation rows in two ways. The first confirms that every keyword names
 * a known identifier or keyword and every function call names a known function. The second
 * confirms that the expression parses and evaluates to a number with NCalc. Rows that are not
 * calculations pass both checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NCalc;
using Dorlavex.FS.Calculation.Expressions;
using Dorlavex.FS.Models;

namespace Dorlavex.FS.Validation
{
    internal class ExpressionValidator : IExpressionValidator
    {
        public bool ExpressionIdentifiersExist(StatementDetail statementDetail, IEnumerable<StatementDetail> otherStatementDetails)
        {
            if (!statementDetail.IsCalculation) return true;

            // The pool holds the other rows' identifiers, the row's own identifier and the static
            // keywords. Lookups use List.Contains and are case-sensitive.
            var availableExpressionIdentifiers = new List<string>(otherStatementDetails.Select(i => i.Identifier)) { statementDetail.Identifier };

            availableExpressionIdentifiers.AddRange(StatementDetail.AvailableKeywords);

            foreach (var keyword in statementDetail.ParsedExpression.Keywords)
            {
                if (!availableExpressionIdentifiers.Contains(keyword.Content)) return false;
            }

            foreach (var functionCall in statementDetail.ParsedExpression.FunctionCalls)
            {
                if (!StatementDetail.AvailableFunctions.Contains(functionCall.FunctionName)) return false;
            }
            return true;
        }

        public bool ExpressionSyntaxIsValid(StatementDetail statementDetail)
        {
            if (!statementDetail.IsCalculation) return true;
            if (statementDetail.ParsedExpression.Errors != null) return false;

            // Parameters get random values before evaluation, so the check is whether the formula
            // runs and converts to double, not what its result is.
            var expression = new Expression(statementDetail.Expression, ExpressionOptions.NoCache);

            foreach (var parameter in statementDetail.ParsedExpression.Parameters)
            {
                expression.Parameters[parameter] = GenerateRandomParameterValue();
            }

            try
            {
                Convert.ToDouble(expression.Evaluate());
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        private static readonly Random random = new Random();
        /// <summary>
        /// Random.Next excludes the upper bound, so the values are whole numbers from 2 to 49.
        /// </summary>
        private double GenerateRandomParameterValue(int minValue = 2, int maxValue = 50) => random.Next(minValue, maxValue);
    }
}
