/*
 * Formats measure cells with a custom financial statement's own format for each detail, and falls
 * back to ColumnFormatBasedFormatter when no detail format applies. The constructor maps each
 * detail name that has a non-blank format to that format. It also takes the statement's level as
 * the 1-based position of its top-level dimension among the query's dimensions. For each cell, the
 * detail name of the row is looked up, and on a match both the formatted value and the raw value
 * are overwritten.
 */
using Dorlavex.Query.Finance.Utilities;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting
{
    using System.Collections.Generic;
    using System.Linq;
    using Dorlavex.FS.Models;
    using Dorlavex.Models.ProcessedQueryResult;
    using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting.Types;
    using Shared;
    using Shared.CQS;

    /// <summary>
    /// This formatter can handle both custom and decimal places typed - custom statement details.
    /// This will fall-back to ColumnFormatBasedFormatter in other cases.
    /// </summary>
    public class StatementBasedFormatter : IValueFormatter
    {
        private readonly int? _statementLevel;
        private readonly IDictionary<string, string> _statementDetailNameToCustomFormat;
        /// <summary>
        /// Each access creates a new fallback instance.
        /// </summary>
        private static IValueFormatter FallbackFormatter => new ColumnFormatBasedFormatter();

        public StatementBasedFormatter(QueryModels.QueryXml queryXml, StatementWithDetails statement)
        {
            // ToDictionary throws if two details with formats share a name.
            _statementDetailNameToCustomFormat =
                statement
                    .Details
                    .Where(d => !string.IsNullOrWhiteSpace(d.Format))
                    .ToDictionary(d => d.Name, d => d.Format);

            // For example, dimensions [A, B, C] with top-level dimension B give index 1 and level
            // 2; when the dimension is not found, _statementLevel stays null and every cell falls
            // back.
            var dimensionIndexFromStatementIndex = queryXml.GetDimensions().ToList().IndexOf(statement.TopLevelDimension);
            if (dimensionIndexFromStatementIndex != -1)
            {
                _statementLevel = dimensionIndexFromStatementIndex + 1;
            }
        }

        public void Handle(ValueFormatterCommand command)
        {
            if (!ApplyStatementDetailFormatIfPossible(command))
            {
                FallbackFormatter.Handle(command);
            }
        }

        private bool ApplyStatementDetailFormatIfPossible(ValueFormatterCommand command)
        {
            // Falls back for non-Number or percentage columns, when no level is known, and for
            // rows above the statement level.
            if (!CanColumnBeFormatted(command.Column) || _statementLevel == null || _statementLevel > command.Row.Level)
            {
                return false;
            }

            // At the statement level the detail name comes from the "Code" column; deeper rows
            // read the column named by the level number, so a level-2 statement read at row level
            // 3 uses column "2".
            var currentLevelColumnName = command.Row.Level == _statementLevel ? "Code" : $"{_statementLevel}";
            if (!_statementDetailNameToCustomFormat.TryGetValue(command.DataRow[currentLevelColumnName].ToString(), out var statementDetailFormat))
            {
                return false;
            }

            // Indexer assignment overwrites any existing entries; the raw value is stored as a
            // string rounded to at most six decimals.
            command.Row.FormattedValues[command.Column.ID] = NumberFormatter.Format(command.CellValue, statementDetailFormat);
            command.Row.Values[command.Column.ID] = NumberFormatter.Format(command.CellValue, "0.######");
            return true;
        }

        /// <summary>
        /// Only non-percentage measure columns of type Number qualify.
        /// </summary>
        private static bool CanColumnBeFormatted(IColumn column) => IsMeasureColumnAndNotPercentVarianceOrTarget(column) && column.DataType == "Number";

        static bool IsMeasureColumnAndNotPercentVarianceOrTarget(IColumn column) => column is IMeasureColumn measure && !measure.IsPercentage;

    }
}
