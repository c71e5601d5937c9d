/*
 * Builds the default finance query by starting from the standard default query and pointing it at
 * one enabled financial statement. Statement types are tried in a fixed order, and the first type
 * with an enabled statement wins. The view then takes that statement's mode and stream, a budget
 * mapping or variance stream when one exists, previous-period and variance columns, and code
 * columns for Account and the statement's top-level dimension.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Constants;
using Dorlavex.FS.Models;
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.Models.QueryExecution.DefaultQueries
{
    public class GenerateDefaultFinanceQuery : IQueryHandler<DefaultQueryQuery, QueryXml>
    {
        public QueryXml Handle(DefaultQueryQuery query)
        {
            // Running the standard handler first also applies its check that the user database has
            // active streams, and supplies every default this method does not override.
            var queryXml = new GenerateDefaultStandardQuery().Handle(query);

            Statement statement = null;

            string[] statementOrder = new[] { "Profit and Loss", "Balance Sheet", "Cash Flow", "Trial Balance" };

            for (int i = 0; i < statementOrder.Length; i++)
            {
                var statementType = statementOrder[i];
                // Within a type, a default statement beats the others, then the lowest ID wins.
                // With enabled Profit and Loss statements 3 and 7, where 7 is the default, 7 is
                // chosen; with no default, 3 is chosen.
                statement = query.UserDatabaseMetadata.Statements
                    .Where(s => s.Type == statementType && s.IsEnabled)
                    .OrderByDescending(s => s.IsDefault)
                    .ThenBy(s => s.ID)
                    .FirstOrDefault();

                if (statement != null)
                {
                    break;
                }
            }

            // Thrown only when no statement of any of the four types is enabled.
            if (statement == null)
            {
                throw new InvalidOperationException("There are no enabled Statements");
            }

            queryXml.View.Mode = FinancialStatements.GetFinanceModeFromStatementType(statement.Type);
            queryXml.View.Stream = statement.Type;
            queryXml.View.FinancialStatement = new Dorlavex.QueryModels.FinancialStatement { StatementID = statement.ID, StatementName = statement.Name };

            // A budget mapping takes precedence over a variance stream, and variance streams are
            // looked up only for Profit and Loss. A null mapping list counts as empty.
            var budgetMappings = query.UserDatabaseMetadata.BudgetMappings?.ToList() ?? new List<BudgetMapping>();
            var varianceStreams = queryXml.View.Stream == "Profit and Loss"
                ? query.DatabaseMetadata.Streams.Where(s => s.Type == "ProfitAndLossVariance").Select(s => s.Name).ToList()
                : new List<string>();

            if (budgetMappings.Any())
            {
                queryXml.View.IncludeStream = true;
                queryXml.View.BudgetMappings = new List<string> { budgetMappings.First().Name };
            }
            else if (varianceStreams.Any())
            {
                queryXml.View.IncludeStream = true;
                queryXml.View.VarianceStreams.Add(new QueryXml.Stream { Name = varianceStreams.First() });
            }
            else
            {
                queryXml.View.IncludeStream = false;
            }

            queryXml.View.HideTotal = false;

            queryXml.View.IncludePrevious = true;
            queryXml.View.IncludeVariance = true;

            // The finance default for ShowNetZero is false, where the standard query defaults it
            // to true.
            queryXml.View.ShowNetZero = query.DatabaseSettings.GetBooleanSetting("ShowNetZero", false);

            queryXml.View.PropertyLists = new List<QueryXml.PropertyList>
            {
                new QueryXml.PropertyList
                {
                    Dimension = "Account",
                    Properties = new List<QueryXml.Property>
                    {
                        new QueryXml.Property { Code = true },
                        new QueryXml.Property { Name = "Name" }
                    }
                },
                new QueryXml.PropertyList
                {
                   Dimension = statement.TopLevelDimension,
                   Properties = new List<QueryXml.Property>
                   {
                       new QueryXml.Property { Code = true }
                   }
                }
            };

            queryXml.View.SortColumn = 0;
            queryXml.View.SortDescending = false;


            return queryXml;
        }
    }
}
