/*
 * Assigns each column of a finance query its Group, its Header in the form "group|header text" and
 * its MomentName. Handle sends custom-column queries down one path and standard queries down
 * another. The custom path drops invisible columns and labels each remaining column from its own
 * defined period and matrix link. The standard path first works out the current, previous,
 * prior-previous and budget moments, then labels columns group by group. Keyed groups are labeled
 * by matrix group text or by a period index, and blank-keyed groups by a total label. A final pass
 * appends "(actuals+forecast)" period counts to forecast headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Query.Extensions;
using Dorlavex.Query.Finance;
using Dorlavex.Query.Finance.CustomColumns;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.FinancialStatement;
using static Dorlavex.QueryModels.QueryXml;
using Shared.CQS;
using Moment = Dorlavex.Database.Metadata.Moment;

namespace Dorlavex.Query.QueryProcessing.Finance.Handlers
{
    public class SetFsDataColumnHeadersHandler : ICommandHandler<SetFsDataColumnHeadersCommand>
    {
        /// <summary>
        /// Produces the total-group label from the period texts when the query has no matrix
        /// criteria list.
        /// </summary>
        private readonly IQueryHandler<PeriodTextGeneratorQuery, string> _periodTextGenerator;
        /// <summary>
        /// Turns a matrix link code into the group text shown for that matrix group.
        /// </summary>
        private readonly IQueryHandler<GenerateMatrixGroupTextQuery, string> _generateMatrixGroupTextHandler;


        public SetFsDataColumnHeadersHandler(
            IQueryHandler<PeriodTextGeneratorQuery, string> periodTextGenerator,
            IQueryHandler<GenerateMatrixGroupTextQuery, string> generateMatrixGroupTextHandler)
        {
            _periodTextGenerator = periodTextGenerator;
            _generateMatrixGroupTextHandler = generateMatrixGroupTextHandler;
        }

        public void Handle(SetFsDataColumnHeadersCommand command)
        {
            // Custom queries return early, so none of the standard-path steps, including the
            // forecast header suffix, apply to them.
            if (command.QueryXml.IsFinanceCustom()) { ProcessCustomColumnQuery(command); return; }

            ProcessStandardQuery(command);
        }

        private void ProcessCustomColumnQuery(SetFsDataColumnHeadersCommand command)
        {
            // Invisible columns are removed from the query itself, so later stages see only
            // visible columns.
            command.QueryXml.Columns.RemoveAll(c => !c.Format.Visible);

            foreach (var column in command.QueryXml.Columns)
            {
                // Each custom column resolves its own defined period, so columns in one query can
                // show different period texts.
                string momentName = command.DefinedPeriodRetriever
                    .RetrieveForColumn(column, command.DatabaseID)
                    .CurrentPeriodText(command.DatabaseMetadata, command.UserNow, command.IsPointInTime);

                if (command.QueryXml.HasMatrix())
                {
                    // In a matrix query a column without a group is treated as the total column.
                    if (string.IsNullOrWhiteSpace(column.Group))
                    {
                        column.Group = "~~Total~~";
                        column.Header = "~~Total~~|" + column.Description;
                    }
                    else
                    {
                        // A grouped column must carry at least one matrix criteria entity, since
                        // First() throws on an empty list; the first entity's link is the code
                        // used for the group text.
                        var linkField = column.DataPointBase.MatrixCriteria.Entities.First().Link;
                        var matrixGroupText = GetMatrixGroupText(linkField, command.QueryXml);
                        column.Group = matrixGroupText;
                        column.Header = matrixGroupText + "|" + column.Description;
                    }
                }
                else
                {
                    column.Group = "~~Custom~~";
                    column.Header = "~~Custom~~|" + column.Description;
                }

                column.MomentName = momentName;
            }
        }

        private void ProcessStandardQuery(SetFsDataColumnHeadersCommand command)
        {
            // Materialised once because the moments are indexed and enumerated several times
            // below.
            var currentPeriods = command.DefinedPeriod.CurrentMoments(command.DatabaseMetadata, command.UserNow).ToArray();

            var previousPeriods = command.QueryXml.View.IncludePrevious
                ? command.DefinedPeriod.PreviousMoments(command.DatabaseMetadata, command.UserNow).ToArray()
                : Array.Empty<Moment>();

            var priorPreviousPeriods = command.QueryXml.View.IncludePriorPrevious
                ? command.DefinedPeriod.PriorPreviousMoments(command.DatabaseMetadata, command.UserNow).ToArray()
                : Array.Empty<Moment>();

            // Budget moments are computed only when streams are included and at least one budget
            // mapping or variance stream exists. GetBudgetPeriods receives the current moments as
            // its fallback.
            var budgetPeriods = !command.QueryXml.View.IncludeStream || (!command.QueryXml.View.BudgetMappings.Any() && !command.QueryXml.View.VarianceStreams.Any())
                ? Array.Empty<Moment>()
                : GetBudgetPeriods(
                    command,
                    currentPeriods);

            // GroupBy builds all groups on its first enumeration, so rewriting column.Group inside
            // the loop does not regroup the columns.
            foreach (var columnGrouping in command.QueryXml.Columns.GroupBy(column => column.Group))
            {
                var budgetPeriodText = GetBudgetPeriodText(budgetPeriods, command.IsPointInTime);

                if (!string.IsNullOrWhiteSpace(columnGrouping.Key))
                {
                    if (command.QueryXml.HasMatrix())
                    {
                        //NOTE The reason this else conditions is to handle if there is a matrix but
                        //the columns don't have a matrix criteria for that group, this occurs when the
                        //query applies multiple periods to matrixes (each period pulls data from each matrix)
                        var linkField = columnGrouping.Key;
                        // Here the group key itself is passed as the link code.
                        var matrixGroupText = GetMatrixGroupText(linkField, command.QueryXml);

                        foreach (var column in columnGrouping)
                        {
                            column.Group = matrixGroupText;
                            column.Header = matrixGroupText + "|" + GetHeaderText(command, column);
                            column.MomentName = GetTotalMomentName(column, command, budgetPeriodText);
                        }

                        continue;
                    }

                    // Without a matrix, a keyed group is only relabeled when periods or the last
                    // period are included; otherwise its columns keep their existing values.
                    if (command.QueryXml.View.IncludePeriods || command.QueryXml.View.IncludeLastPeriod)
                    {
                        // The key must be an integer string or int.Parse throws. For example, key
                        // "2" selects the third moment of each list.
                        var periodIndex = int.Parse(columnGrouping.Key);

                        var currentPeriod = GetGroupPeriod(command.QueryXml, command.DefinedPeriod, currentPeriods, periodIndex);
                        var previousPeriod = GetGroupPeriod(command.QueryXml, command.DefinedPeriod, previousPeriods, periodIndex);
                        var priorPreviousPeriod = GetGroupPeriod(command.QueryXml, command.DefinedPeriod, priorPreviousPeriods, periodIndex);
                        var streamPeriod = GetGroupPeriod(command.QueryXml, command.DefinedPeriod, budgetPeriods, periodIndex);

                        // The stream flag repeats the condition used for budgetPeriods, and
                        // prior-previous additionally requires moments to exist.
                        var periodGroup = GetPeriodGroup(
                            command.QueryXml.View.IncludePrevious,
                            command.QueryXml.View.IncludePriorPrevious && priorPreviousPeriods.Any(),
                            command.QueryXml.View.IncludeStream && (command.QueryXml.View.BudgetMappings.Any() || command.QueryXml.View.VarianceStreams.Any()),
                            currentPeriod,
                            previousPeriod,
                            priorPreviousPeriod,
                            streamPeriod);

                        foreach (var column in columnGrouping)
                        {
                            column.Group = periodGroup;
                            column.Header = periodGroup + "|" + GetHeaderText(command, column);
                            column.MomentName = GetMomentName(
                                column,
                                currentPeriod,
                                previousPeriod,
                                priorPreviousPeriod,
                                streamPeriod);
                        }
                    }
                }
                else
                {
                    var totalGroup = GetTotalGroup(command);

                    foreach (var column in columnGrouping)
                    {
                        column.Group = totalGroup;
                        column.Header = totalGroup + "|" + GetHeaderText(command, column);
                        column.MomentName = GetTotalMomentName(column, command, budgetPeriodText);
                    }
                }
            }

            // Runs after every group has been rewritten, so the forecast and actuals columns are
            // matched on their final group text. For example, 9 actual periods and 3 forecast
            // periods append " (9+3)".
            foreach (var forecastColumn in command.QueryXml.Columns.Where(col => col.IsForecast))
            {
                //NOTE finds the actuals column to combine with the forecast to produce continuous output
                var actualsColumn = command.QueryXml.Columns
                    .FirstOrDefault(x => x.IsCurrentActual && x.Group == forecastColumn.Group);

                if (actualsColumn != null)
                {
                    forecastColumn.Header += $" ({actualsColumn.PeriodCount}+{forecastColumn.PeriodCount})";
                }
            }
        }

        /// <summary>
        /// Picks the moment for one period group; out-of-range indexes and empty lists give null.
        /// With moments [A, B, C], index 1 gives B, and IncludeLastPeriod gives C, or A when the
        /// defined period is reversed.
        /// </summary>
        private static Moment GetGroupPeriod(QueryXml queryXml, IDefinedPeriod definedPeriod, IEnumerable<Moment> moments, int periodIndex)
        {
            if (queryXml.View.IncludeLastPeriod && definedPeriod.IsReversed)
                return moments.FirstOrDefault();

            return queryXml.View.IncludeLastPeriod && !definedPeriod.IsReversed
                ? moments.LastOrDefault()
                : moments.ElementAtOrDefault(periodIndex);
        }

        /// <summary>
        /// The budgetPeriods argument is only the fallback. An explicit budget period on the
        /// financial statement replaces it, and when both BudgetStartActual and BudgetEndActual
        /// have values the defined period's budget moments replace that in turn.
        /// </summary>
        private static IReadOnlyCollection<Moment> GetBudgetPeriods(
            SetFsDataColumnHeadersCommand command,
            IReadOnlyCollection<Moment> budgetPeriods)
        {
            var budget = command.QueryXml.View.FinancialStatement?.BudgetPeriod;

            if (budget is not null)
            {
                // The DateTime constructor throws if the stored year, month and day do not form a
                // valid date.
                var startDate = new DateTime(budget.StartYear, budget.StartMonth, budget.StartDay);
                var endDate = new DateTime(budget.EndYear, budget.EndMonth, budget.EndDay);

                budgetPeriods = command.DefinedPeriod.GetMoments(command.DatabaseMetadata, startDate, endDate).ToArray();
            }

            if (command.DefinedPeriod.BudgetStartActual.HasValue)
            {
                if (command.DefinedPeriod.BudgetEndActual.HasValue)
                {
                    budgetPeriods = command.DefinedPeriod.BudgetMoments(command.DatabaseMetadata, command.UserNow).ToArray();
                }
            }

            return budgetPeriods;
        }

        private string GetMatrixGroupText(string linkField, QueryXml queryXml)
        => _generateMatrixGroupTextHandler.Handle(new GenerateMatrixGroupTextQuery { Code = linkField, QueryXml = queryXml });

        /// <summary>
        /// currentPeriod must be non-null because its name is read unconditionally. With current C,
        /// previous P and stream S, the result is "C (P) [S]"; at most one of previous or
        /// prior-previous is appended, and previous wins.
        /// </summary>
        private static string GetPeriodGroup(
            bool hasPrevious,
            bool hasPriorPrevious,
            bool hasStreams,
            Moment currentPeriod,
            Moment previousPeriod,
            Moment priorPreviousPeriod,
            Moment streamPeriod)
        {
            var periodGroup = currentPeriod.NameWithTranslationPlaceholder;

            //NOTE The caller of this method determines if it should include a previous or prior previous.
            //If it does, those periods are referenced here. 
            if (hasPrevious && previousPeriod != null)
                periodGroup += $" ({previousPeriod.NameWithTranslationPlaceholder})";
            else if (hasPriorPrevious && priorPreviousPeriod != null)
                periodGroup += $" ({priorPreviousPeriod.NameWithTranslationPlaceholder})";

            //NOTE The caller of this method determines if it should include a budget or variance stream.
            //If it does, it is referenced here.
            if (hasStreams && streamPeriod != null)
                periodGroup += $" [{streamPeriod.NameWithTranslationPlaceholder}]";

            return periodGroup;
        }

        private string GetTotalGroup(SetFsDataColumnHeadersCommand command)
        {
            // Any matrix with a criteria list gets the fixed total label instead of period text.
            if (command.QueryXml.Matrix?.CriteriaList != null)
                return "~~Total~~";

            // The previous and prior-previous texts are only computed when the view includes them,
            // and are passed as null otherwise.
            var currentPeriod = command.DefinedPeriod.CurrentPeriodText(command.DatabaseMetadata, command.UserNow, command.IsPointInTime);

            var previousPeriod = command.QueryXml.View.IncludePrevious
                ? command.DefinedPeriod.PreviousPeriodText(command.DatabaseMetadata, command.UserNow, command.IsPointInTime)
                : null;

            var priorPreviousPeriod = command.QueryXml.View.IncludePriorPrevious
                ? command.DefinedPeriod.PriorPreviousPeriodText(command.DatabaseMetadata, command.UserNow, command.IsPointInTime)
                : null;

            return _periodTextGenerator.Handle(new PeriodTextGeneratorQuery
            {
                QueryXml = command.QueryXml,
                CurrentPeriodText = currentPeriod,
                PreviousPeriodText = previousPeriod,
                PriorPreviousPeriodText = priorPreviousPeriod
            });
        }

        private static string GetHeaderText(SetFsDataColumnHeadersCommand command, Column column)
        {
            // The stream name decides whether a current-actual column gets the fixed current label
            // or a stream placeholder.
            var type = column.DataPointBase.Stream.Name;

            if (column.IsCurrentActual)
            {
                if (type is "Profit and Loss" or "Balance Sheet" or "Cash Flow")
                    return "~~Current~~";

                return GetStreamPlaceholder("Current");
            }

            if (column.IsPreviousActual) return "~~Previous~~";
            if (column.IsPriorPreviousActual) return "~~PriorPrevious~~";
            if (column.IsForecast) return "~~Forecast~~";

            // Columns not caught above, including stream and partial columns, get a 1-based number
            // from their position among the budget mappings, or among the variance stream names
            // when there are no mappings. With mappings [X, Y], a column mapped to Y yields
            // "~~vStream:2~~"; a name not found gives IndexOf -1 and so "~~vStream:0~~".
            var headerNumber = 1;

            if (command.QueryXml.View.BudgetMappings.Any())
            {
                headerNumber += command.QueryXml.View.BudgetMappings.IndexOf(column.BudgetMappingName);
            }
            else
            {
                var varianceStreams = command.QueryXml.View.VarianceStreams.Select(s => s.Name).ToList();

                headerNumber += varianceStreams.IndexOf(column.DataPointBase.Stream.Name);
            }

            return GetStreamPlaceholder(headerNumber.ToString());
        }

        private static string GetStreamPlaceholder(string stream) => $"~~vStream:{stream}~~";

        private static string GetMomentName(
            Column column,
            Moment currentPeriod,
            Moment previousPeriod,
            Moment priorPreviousPeriod,
            Moment streamPeriod)
        {
            // The moment for the column's flagged role must be non-null, since its name is read
            // before the ?? fallback applies.
            if (column.IsCurrentActual)
                return currentPeriod.NameWithTranslationPlaceholder ?? "";

            if (column.IsPreviousActual)
                return previousPeriod.NameWithTranslationPlaceholder ?? "";

            if (column.IsPriorPreviousActual)
                return priorPreviousPeriod.NameWithTranslationPlaceholder ?? "";

            if (column.IsStreamCurrentActual)
                return streamPeriod.NameWithTranslationPlaceholder ?? "";

            // Columns with no matching flag, such as forecast and partial columns, get a single
            // space.
            return " ";
        }

        /// <summary>
        /// Returns the text to be shown in the Moment Column for a column that is a
        /// column totalization (either by matrix, by period, or both).
        /// </summary>
        /// <param name="column">The column</param>
        /// <param name="budgetPeriodText">The budget period text.</param>
        private static string GetTotalMomentName(Column column, SetFsDataColumnHeadersCommand command, string budgetPeriodText)
        {
            // Total columns show the text for the whole defined period rather than one moment's
            // name; stream columns reuse the budget text computed once by the caller.
            if (column.IsCurrentActual)
                return command.DefinedPeriod.CurrentPeriodText(command.DatabaseMetadata, command.UserNow, command.IsPointInTime);

            if (column.IsPreviousActual)
                return command.DefinedPeriod.PreviousPeriodText(command.DatabaseMetadata, command.UserNow, command.IsPointInTime);

            if (column.IsPriorPreviousActual)
                return command.DefinedPeriod.PriorPreviousPeriodText(command.DatabaseMetadata, command.UserNow, command.IsPointInTime);

            if (column.IsStreamCurrentActual)
                return budgetPeriodText;

            return " ";
        }

        private static string GetBudgetPeriodText(
            IReadOnlyCollection<Moment> budgetPeriods,
            bool isPointInTime)
        {
            // Returns empty text when either bound is missing, for example when there are no
            // budget moments.
            var (start, end) = FinanceUtilities.GetStartAndEndMoments(budgetPeriods);

            if (start == null || end == null)
                return string.Empty;

            return start.GeneratePeriodText(end, isPointInTime);
        }
    }
}
