/*
 * Marks a processed row as derived and summary, and decides whether it shows child rows. Only
 * finance queries can produce derived rows. In a trial balance, a row is derived when its first
 * data column names a balance detail. Otherwise, the level column of the statement's top level
 * dimension must name a calculation or balance detail.
 */
using FluentValidation;
using Dorlavex.Database.Metadata;
using Dorlavex.FS.Models;
using Dorlavex.Models;
using Dorlavex.Models.ProcessedQueryResult;
using Dorlavex.Query;
using Dorlavex.Query.Finance.QueryProcessing;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.QueryModels;
using Shared.CQS;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements
{
    internal class SetCalculatedRowDetails : ICommandHandler<SetCalculatedRowDetailsCommand>
    {
        public void Handle(SetCalculatedRowDetailsCommand command)
        {
            // IsDerived is stored before HasChildRows runs because HasChildRows reads
            // Row.IsDerived.
            bool isDerived = IsDerived(command);
            command.Row.IsDerived = isDerived;
            command.Row.IsSummary = isDerived;
            command.Row.HasChildRows = HasChildRows(command);
        }

        private static bool IsDerived(SetCalculatedRowDetailsCommand command)
        {
            if (!command.QueryXml.IsFinance())
            {
                return false;
            }

            StatementWithDetails statement = command.FsDependencies.Statement;

            if (command.QueryXml.IsTrialBalance())
            {
                return statement.Details.Where(d => d.IsBalance).Any(d => d.Name == command.DataRow[0].ToString());
            }

            // Only dimensions up to the row's level are considered. For example, with dimensions
            // [A, B], top level dimension B and row level 1, the list is [A], the index is -1 and
            // the result is false.
            List<string> dimensions = QueryXmlUtils.GetDimensions(command.QueryXml).Take(command.Row.Level).ToList();
            int parentDimensionIndex = dimensions.IndexOf(statement.TopLevelDimension);
            if (parentDimensionIndex == -1)
            {
                return false;
            }

            IList<string> levelColumnNames = Utilities.GetLevelColumnNames(command.Row.Level);
            // The top level dimension's position among the dimensions selects the matching level
            // column name for this row's level.
            string parentDimensionLevelColumnName = levelColumnNames[parentDimensionIndex];
            string statementLevelKey = command.DataRow[parentDimensionLevelColumnName].ToString();

            return statement.Details.Where(d => d.IsCalculation || d.IsBalance).Any(d => d.Name == statementLevelKey);
        }

        private static bool HasChildRows(SetCalculatedRowDetailsCommand command)
        {
            int totalLevelCount = command.QueryXml.View.GetTotalLevelCount();
            IRow currentRow = command.Row;
            if (currentRow.Level == totalLevelCount)
            {
                // for the last level we should not display the arrow symbol
                return false;
            }

            // Non-finance rows above the last level always have children.
            if (!command.QueryXml.IsFinance())
            {
                return true;
            }

            IQueryFlags queryFlags = command.FsDependencies.Flags;
            // For the FS app, a non-derived row always has children. A derived trial balance row
            // has children only when calculation levels are on.
            if (queryFlags.IsFSApp)
            {
                if (!currentRow.IsDerived)
                {
                    return true;
                }
                if (command.QueryXml.IsTrialBalance())
                {
                    return command.QueryXml.View.FinancialStatement.CalculationLevels;
                }
                // Single throws unless exactly one metadata dimension has the top level
                // dimension's name.
                var parentDimension =
                    command.DatabaseMetadata.Dimensions.Single(d => d.Name == command.FsDependencies.Statement.TopLevelDimension)
                           .Parent;
                // Skip(Level).Take(1) looks at the next dimension below the row. For example,
                // level 1 with dimensions [A, B] compares B with the parent. With no next
                // dimension, Any returns false.
                return command.QueryXml.View.FinancialStatement.CalculationLevels &&
                       QueryXmlUtils.GetDimensions(command.QueryXml).Skip(command.Row.Level).Take(1).Any(l => l != parentDimension);
            }

            if (queryFlags.IsFsLicense)
            {
                return !currentRow.IsDerived;
            }

            // Reached only without the FS app or licence flags. A cash flow row keyed Net Profit
            // never expands, even when it is not derived.
            if (command.QueryXml.IsCashFlow() && command.Row.Key == "Net Profit")
            {
                return false;
            }

            return !currentRow.IsDerived;
        }
    }
}
