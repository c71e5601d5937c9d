/*
 * Base class for items read as tables. Subclasses supply the first rows, header row, default
 * column types, output name and client metadata, and this class turns them into columns, a
 * DataTable preview and an ItemDto. A header cell may encode a type as "type:name". FixColumns
 * repairs the columns that ValidateColumns flags. Columns and HasHeaderRow are serialised only
 * when HasEditColumns is set, through the ShouldSerialize naming convention that common
 * serialisers follow.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Client.DataItems.Preview;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Client.ParametersProvider;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Shared.Logging;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    public abstract class TabularDataItem : DataItem
    {
        protected TabularDataItem()
        {
            // Items assume a header row unless told otherwise.
            HasHeaderRow = true;
            Columns = new List<Column>();
        }

        public List<Column> Columns { get; set; }

        public bool HasEditColumns { get; set; }
        public bool HasHeaderRow { get; set; }
        public int LastPartsCount { get; set; }

        public virtual List<Column> GetAutomaticColumns(ILogger logger, IParametersProvider parametersProvider)
        {
            var result = new List<Column>();
            var headerRow = GetHeaderRow(logger, parametersProvider);
            // A null header row means nothing could be read, and the caller receives null rather
            // than an empty list.
            if (headerRow == null)
            {
                return null;
            }
            var columnDefaultTypes = GetColumnDefaultTypes(logger, parametersProvider);
            if (!HasHeaderRow)
            {
                // Without a header, the first row is data and is used only for its width, giving
                // columns "Column 1", "Column 2" and so on, all typed "U".
                for (var i = 0; i < headerRow.Count; i++)
                {
                    result.Add(new Column
                    {
                        Type = "U",
                        Name = $"Column {i + 1}"
                    });
                }
            }
            else
            {
                foreach (var colName in headerRow)
                {
                    var typeName = new[] { colName };
                    // A header that parses exactly as yyyy-MM-dd HH:mm:ss is kept whole, since the
                    // colons in its time part would otherwise split it.
                    if (!IsColumnNameInRecognisedDateFormat(colName))
                    {
                        typeName = colName.Split(new[] { ":" }, StringSplitOptions.None);
                    }
                    // "Amount" has one part and takes the default type; "N2:Amount" gives type N2
                    // and name Amount; "a:b:c" keeps the whole text as the name with the default
                    // type.
                    var count = typeName.Length;
                    if (count < 2)
                    {
                        result.Add(new Column
                        {
                            Name = typeName[0],
                            Type = columnDefaultTypes[headerRow.IndexOf(colName)]
                        });
                    }
                    else if (count == 2)
                    {
                        result.Add(new Column
                        {
                            Name = typeName[1],
                            Type = typeName[0]
                        });
                    }
                    else // More than one ":" character in the string, so keep the whole name rather than take a risk
                    {
                        result.Add(new Column
                        {
                            Name = colName,
                            Type = columnDefaultTypes[headerRow.IndexOf(colName)]
                        });
                    }
                }
            }
            return result;
        }

        private static bool IsColumnNameInRecognisedDateFormat(string columnName)
        {
            // Only that exact pattern in the invariant culture matches, with surrounding
            // whitespace allowed.
            return DateTime.TryParseExact(columnName, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out _);
        }

        internal void FixColumns(Action<string> logWarning, IParametersProvider parametersProvider)
        {
            // The result maps column positions to reasons; an empty map leaves Columns untouched.
            var invalidColumns = Columns.Cast<IColumnContract>().ToList().ValidateColumns();

            if (invalidColumns.Count == 0)
            {
                return;
            }

            for (var i = 0; i < Columns.Count; i++)
            {
                try
                {
                    if (invalidColumns.ContainsKey(i))
                    {
                        var column = Columns[i];
                        var oldType = column.Type;
                        var invalidReason = invalidColumns[i];

                        var warningMessage = $"{Name} contains an invalid column ('{column.Name}' = {invalidReason}). ";

                        if (invalidReason == InvalidColumnReason.BlankColumn)
                        {
                            // For blank columns, the warning shows the old type with any "X:"
                            // prefix removed, and the column is then retyped "X" in place.
                            warningMessage += Utilities.GenerateInvalidColumnWarning(
                                    invalidReason,
                                    column.Name,
                                    i,
                                    oldType.Replace("X:", ""));

                            Columns[i].Type = "X";
                        }
                        else
                        {
                            // Every other reason gets a replacement built by FixColumn, which is
                            // given all the columns, and that replacement takes the column's
                            // place.
                            var fixedColumn = Utilities.FixColumn(Columns, i, invalidReason);
                            Columns[i] = fixedColumn;

                            warningMessage += $"Column has been automatically replaced with {fixedColumn}.";
                        }

                        // With no callback, fixes still happen silently.
                        logWarning?.Invoke(warningMessage);
                    }
                }
                catch (Exception ex)
                {
                    // A failure on any column stops the loop. Earlier columns stay fixed, and the
                    // error names the column and the item.
                    throw new Exception($"Error attempting to fix column {Columns[i]} for item {GetOutputName(parametersProvider)}.", ex);
                }
            }
        }

        protected static string ApplyParameters(IParametersProvider parametersProvider, string name)
        {
            return parametersProvider.ApplyParameters(name, false);
        }

        public abstract ClientMetadataDto GetClientMetadata(IParametersProvider parametersProvider);
        public abstract List<string> GetColumnDefaultTypes(ILogger logger, IParametersProvider parametersProvider);

        public DataTable GetPreview(
            int numRows,
            ILogger logger,
            IParametersProvider parametersProvider,
            bool hasHeaderRow = true,
            Maybe<PreviewServerHwmValueProvider> serverHwmValueProvider = default)
        {
            var dataTable = new DataTable();
            // A query given a server high-water-mark provider receives its value before reading,
            // looked up through this item's output name.
            if (this is ODBCQueryDataItem query && serverHwmValueProvider.HasValue)
            {
                query.HighWaterMarkValue = serverHwmValueProvider.GetValueOrThrow().RetrieveValue(GetOutputName);
            }
            // One extra row is requested when the first row is a header, so numRows data rows
            // remain after it is removed; numRows 10 fetches 11.
            var rows = GetFirstRows(hasHeaderRow ? numRows + 1 : numRows, logger, parametersProvider);
            if (rows.Count == 0)
            {
                // No rows at all yields null, not an empty table.
                return null;
            }

            // The widest row sets the column count; shorter rows leave their trailing cells empty
            // when added.
            var maxCols = rows.Select(r => r.Count).Max();
            for (var colNum = 0; colNum < maxCols; colNum++)
            {
                var columnName = $"Column {colNum + 1}";
                // The caption is the header cell when one exists at that position, otherwise the
                // generic "Column n".
                var caption = hasHeaderRow && rows[0].Count > colNum ? rows[0][colNum] : columnName;
                if (this is ODBCQueryDataItem)
                {
                    // For queries, the header text becomes the column name itself; other items
                    // keep generic names and show the header only as the caption.
                    dataTable.Columns.Add(new DataColumn(caption, typeof(string)));
                }
                else
                {
                    dataTable.Columns.Add(new DataColumn(columnName, typeof(string))
                    {
                        Caption = caption
                    });
                }
            }

            if (hasHeaderRow)
            {
                // The header row is dropped only after it has supplied the captions.
                rows.RemoveAt(0);
            }

            foreach (var result in rows)
            {
                dataTable.Rows.Add(result.ToArray());
            }

            return dataTable;
        }

        public abstract List<List<string>> GetFirstRows(int numRows, ILogger logger, IParametersProvider parametersProvider);
        public abstract List<string> GetHeaderRow(ILogger logger, IParametersProvider parametersProvider);

        public abstract string GetOutputName(IParametersProvider parametersProvider);

        /// <summary>
        /// The serialiser calls this to decide whether to write Columns, so they are stored only
        /// when edited.
        /// </summary>
        public bool ShouldSerializeColumns()
        {
            return HasEditColumns;
        }

        /// <summary>
        /// HasHeaderRow is written under the same condition, so an unedited item reloads with the
        /// constructor's default of true.
        /// </summary>
        public bool ShouldSerializeHasHeaderRow()
        {
            return HasEditColumns;
        }

        internal virtual ItemDto AsDorlavexSyncModelsItem(IParametersProvider parametersProvider)
        {
            // The incremental and snapshot fields are filled only when the item implements those
            // interfaces; otherwise they stay null.
            var snapshotDataItem = this as ICanBeSnapshot;
            return new ItemDto
            {
                ClientMetadata = GetClientMetadata(parametersProvider),
                Name = GetOutputName(parametersProvider),
                Type = "Standard",
                IncrementalDataColumnNames = (this as ICanBeIncremental)?.IncrementalDataColumnNames,
                IncrementalProcessType = (this as ICanBeIncremental)?.IncrementalProcessType,
                IsDisabled = IsDisabled,
                SnapshotDayEnd = snapshotDataItem?.SnapshotDayEnd,
                SnapshotPeriod = snapshotDataItem?.SnapshotPeriod,
                SnapshotRetentionDays = snapshotDataItem?.SnapshotRetentionDays
            };
        }
    }
}
