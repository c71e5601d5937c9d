/*
 * Runs an action unless the query is a finance query and no financial statements licence was
 * given. Non-finance queries always run the action.
 */
using Dorlavex.QueryModels;
using System;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements
{
    internal class LicenceDependantActionRunner
    {
        public LicenceDependantActionRunner(QueryXml queryXml, bool financialStatementsLicence)
        {
            QueryXml = queryXml;
            FinancialStatementsLicence = financialStatementsLicence;
        }

        public bool FinancialStatementsLicence { get; }
        public QueryXml QueryXml { get; }

        public void Handle(Action action)
        {
            if (!QueryXml.IsFinance() || FinancialStatementsLicence)
            {
                action();
            }
        }
    }
}
