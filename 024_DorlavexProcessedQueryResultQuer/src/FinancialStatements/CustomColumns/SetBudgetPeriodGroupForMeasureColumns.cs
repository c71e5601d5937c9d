using Dorlavex.Models;
using static Dorlavex.Models.TableResult;
using Dorlavex.Models.Utilities;
using Dorlavex.Query;
using Dorlavex.Query.Finance.CustomColumns;
using Shared.CQS;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.FinancialStatements.CustomColumns
{
    /// <summary>
    /// Gives every measure column a group name built from the budget period text, but only when the
    /// budget period title should be replaced.
    /// </summary>
    internal class SetBudgetPeriodGroupForMeasureColumns : ICommandHandler<SetBudgetPeriodGroupForMeasureColumnsCommand>
    {
        public void Handle(SetBudgetPeriodGroupForMeasureColumnsCommand command)
        {
            if (new ShouldReplaceTitleForBudgetPeriod().Handle(new ShouldReplaceTitleForBudgetPeriodQuery
            {
                QueryXml = command.Query
            }))
            {
                string columnName = new BudgetPeriodColumnNameReplacer().Handle(new BudgetPeriodColumnNameReplacerQuery
                {
                    ColumnName = "~~bPeriod~~",
                    QueryXml = command.Query,
                    DatabaseMetadata = command.DatabaseMetadata
                });

                // The tokens placed by the replacer and the period generator are resolved here,
                // before the name is used as a group.
                columnName = ValueTranslator.EvaluateAndTranslate(columnName);

                // Based on column translations the measure columns are ordered before non-measure columns, therefore, we can assume
                // the measure columns are always at the end so the group name should always include the budget period name as well.
                foreach (Column column in command.Result.Columns)
                {
                    if (column.IsMeasure)
                    {
                        column.SetGroup(columnName);
                    }
                }
            }
        }
    }
}
