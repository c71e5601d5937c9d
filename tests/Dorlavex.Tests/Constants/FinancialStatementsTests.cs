/*
 * Checks that each financial statement type converts to its finance mode and back again.
 */
using Dorlavex.Constants;
using Xunit;

namespace Dorlavex.Tests.Constants
{
    public class FinancialStatementsTests
    {
        /// <summary>
        /// Each row is a matched pair, so the test fails if either conversion direction drifts for
        /// any of the four statements.
        /// </summary>
        [Theory]
        [InlineData(FinancialStatements.ProfitAndLoss, FinancialStatements.FinancePAndLMode)]
        [InlineData(FinancialStatements.BalanceSheet, FinancialStatements.FinanceBalanceSheetMode)]
        [InlineData(FinancialStatements.CashFlow, FinancialStatements.FinanceCashFlowMode)]
        [InlineData(FinancialStatements.TrialBalance, FinancialStatements.FinanceTrialBalanceMode)]
        public void Statement_types_and_finance_modes_map_both_ways(string type, string mode)
        {
            Assert.Equal(mode, FinancialStatements.GetFinanceModeFromStatementType(type));
            Assert.Equal(type, FinancialStatements.GetStatementTypeFromFinanceMode(mode));
        }
    }
}
