/*
 * Holds everything that stays the same across the rows of one result and turns each DataRow into a
 * TableResult.Row through DefaultRowProcessor. The constructor builds, once, a map from level
 * number to data-column name to result column. Process picks the entry for the row's level and
 * checks for cancellation before every row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Dorlavex.Database.Metadata;
using Dorlavex.Models;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ConditionalFormatting;
using Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing.ValueFormatting;
using Dorlavex.Query;
using Dorlavex.QueryModels;
using Shared.Sql.Connection;
using Shared.Threading;
using static Dorlavex.ProcessedQueryResult.QueryResultProcessing.StandardQueryResultToTableResultConverterQuery;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.RowProcessing
{
    internal class RowsProcessor
    {
        /// <summary>
        /// The number of the top level of a nested result.
        /// </summary>
        public const int HierarchicalLevelOne = RowRepresentation.QueryResultConstants.FieldLevel.One;

        /// <summary>
        /// All arguments are stored as given. Only the per-level column map is derived here, from
        /// queryResult and result.
        /// </summary>
        public RowsProcessor(Func<string, string> settingsReader, QueryXml queryXml, Dorlavex.Query.QueryResult queryResult, DatabaseMetadata databaseMetadata, TableResult result, ISet<TableResult.Column> codeColumns, Dimension metadataDimension, bool useCodeAsKey, IWrappedDBConnection sqlConnection,
            bool populateRawValues, ICancellationToken cancellationToken, IValueFormatter valueFormatter, IConditionalFormatter conditionalFormatter, FinancialStatementDependencies fsDependencies)
        {
            SettingsReader = settingsReader;
            QueryXml = queryXml;
            QueryResult = queryResult;
            DatabaseMetadata = databaseMetadata;
            Result = result;
            CodeColumns = codeColumns;
            MetadataDimension = metadataDimension;
            UseCodeAsKey = useCodeAsKey;
            SqlConnection = sqlConnection;
            PopulateRawValues = populateRawValues;
            CancellationToken = cancellationToken;
            ValueFormatter = valueFormatter;
            ConditionalFormatter = conditionalFormatter;
            FsDependencies = fsDependencies;
            LevelToDataColumnNameToColumn = GetLevelToDataColumnNameToColumn(queryResult, result);
        }

        private Func<string, string> SettingsReader { get; }
        private Dorlavex.Query.QueryResult QueryResult { get; }
        private ICancellationToken CancellationToken { get; }
        private ISet<TableResult.Column> CodeColumns { get; }
        private DatabaseMetadata DatabaseMetadata { get; }
        private Dimension MetadataDimension { get; }
        private bool PopulateRawValues { get; }
        private QueryXml QueryXml { get; }
        private TableResult Result { get; }
        private IWrappedDBConnection SqlConnection { get; }
        private bool UseCodeAsKey { get; }
        private IValueFormatter ValueFormatter { get; }
        private IConditionalFormatter ConditionalFormatter { get; }
        private FinancialStatementDependencies FsDependencies { get; }
        private Dictionary<int, Dictionary<string, TableResult.Column>> LevelToDataColumnNameToColumn { get; }

        public TableResult.Row Process(DataRow dataRow, int rowIndex, int currentLevel)
        {
            // Checked for every row, so a long result can be abandoned between rows.
            CancellationToken.ThrowIfCancellationRequested();

            // A level with no entry falls back to an empty map, so ProcessRow skips every data
            // column of that row.
            LevelToDataColumnNameToColumn.TryGetValue(currentLevel, out var dataColumnNameToColumn);
            return DefaultRowProcessor.ProcessRow(
                SettingsReader,
                QueryXml,
                QueryResult,
                DatabaseMetadata,
                Result,
                CodeColumns,
                MetadataDimension,
                UseCodeAsKey,
                SqlConnection,
                rowIndex,
                dataRow,
                PopulateRawValues,
                ValueFormatter,
                ConditionalFormatter,
                FsDependencies, 
                currentLevel, 
                dataColumnNameToColumn ?? new Dictionary<string, TableResult.Column>()
            );
        }

        /// <summary>
        /// Summary tables keep their own levels, and the main table gets the level after the count
        /// of summaries; with two summaries at levels 1 and 2, Main is level 3. ToDictionary throws
        /// if two entries share a level.
        /// </summary>
        private static Dictionary<int, Dictionary<string, TableResult.Column>> GetLevelToDataColumnNameToColumn(Dorlavex.Query.QueryResult queryResult, TableResult result)
        {
            return queryResult.Summaries.SummaryResultList.Select(s => new
                    {
                        Level = s.Level,
                        DataTable = s.SummaryDataTable
                    })
                    .Concat(
                        new[]
                        {
                            new
                                {
                                    Level = queryResult.Summaries.SummaryResultList.Count + 1,
                                    DataTable = queryResult.Main
                                }
                        }
                    ).ToDictionary(t => t.Level, t => t.DataTable.Columns.Cast<DataColumn>().ToDictionary(
                        dataColumn => dataColumn.ColumnName,
                        dataColumn =>
                        {
                            // A result column whose ID is "level|name" (for example "3|Amount") is
                            // used first. Otherwise the first result column whose Name or ID
                            // equals the bare column name is used, or null if none matches.
                            if (!result.Columns.Any(c => c.ID == $"{t.Level}|{dataColumn.ColumnName}"))
                            {
                                return result.Columns.FirstOrDefault(c =>
                                    c.Name == dataColumn.ColumnName || c.ID == dataColumn.ColumnName);
                            }

                            return result.Columns.FirstOrDefault(c => c.ID == $"{t.Level}|{dataColumn.ColumnName}");
                        }));
        }
    }
}
