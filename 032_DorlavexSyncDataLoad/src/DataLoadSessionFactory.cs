/*
 * Starts a load session by first reconciling the item's stored column definitions with the columns
 * of the incoming data and saving them; only then is the session object built. Merging widens a
 * column's type when the new and stored types share a sized kind. It then validates the merged set
 * for duplicate names and column-level errors. Depending on the load mode, it either replaces
 * every stored column or keeps the stored columns that the new data lacks.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Constants.ETL;
using Dorlavex.Constants.Sync;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.DataLoad.SessionColumns;
using Dorlavex.Sync.Entities;
using Shared.EF.Context;
using Shared.Exceptions;
using Shared.Time;
using Shared.Validation;

namespace Dorlavex.Sync.DataLoad
{
    public class DataLoadSessionFactory
    {
        public DataLoadSessionFactory(
            ISyncDbContext syncDbContext,
            IDbSet<Column> columnsDbSet,
            IClock clock)
        {
            this.SyncDbContext = syncDbContext;
            this.ColumnsDbSet = columnsDbSet;
            this.Clock = clock;
        }

        private ISyncDbContext SyncDbContext { get; }

        private IDbSet<Column> ColumnsDbSet { get; }

        private IClock Clock { get; }

        public DataLoadSession StartSession(IItemEntity item, ISessionColumnsProvider sessionColumnsProvider, bool incrementalByKeyIndexing, DataCompressionType dataCompressionType, bool isSyncApiAppend = false, Maybe<int> itemLogId = default)
        {
            this.MergeSessionColumnsWithExistingDefinitions(item, sessionColumnsProvider.ValidSessionColumns, isSyncApiAppend);

            // SaveChanges persists the removals and additions made by the merge. If validation
            // throws, neither this line nor the session creation is reached.
            this.SyncDbContext.SaveChanges();

            var session = new DataLoadSession(item, sessionColumnsProvider, incrementalByKeyIndexing, dataCompressionType, this.Clock, itemLogId);
            return session;
        }

        private void MergeSessionColumnsWithExistingDefinitions(IItemEntity item, IReadOnlyList<CrossRuntime.ColumnContract.IColumnContract> sessionColumns, bool isSyncApiAppend)
        {
            // The two flags are exact opposites. An append through the sync API, or a snapshot or
            // incremental item, keeps old columns and drops user-defined types. Any other item
            // replaces all columns and keeps the user-defined types of matched ones.
            var retainDataTypeUnoptimisations = isSyncApiAppend || item.IsSnapshot || item.IsIncremental;
            var retainUserDefinedType = !isSyncApiAppend && !item.IsSnapshot && !item.IsIncremental;
            var existingColumns = item.Columns.ToList();
            var columns = sessionColumns.Select(sessionColumn => new ColumnDto
                                          {
                                              Name = sessionColumn.Name,
                                              Type = sessionColumn.Type,
                                              ItemID = item.ID,
                                          })
                                     .Select(
                                         c =>
                                         {
                                             // Names match case-insensitively, and only the first
                                             // stored match is used.
                                             var oldC = existingColumns.FirstOrDefault(existing => existing.Name.Equals(c.Name, System.StringComparison.OrdinalIgnoreCase));
                                             if (oldC != null)
                                             {
                                                 // The type becomes the larger of the two when both
                                                 // share a sized kind, otherwise the new type; see
                                                 // GetLargerOrNewDataType.
                                                 c.Type = DataTypeTrackingUtilities.GetLargerOrNewDataType(c.Type, oldC.Type);
                                                 c.UserDefinedType = retainUserDefinedType ? UnoptimisedUserDefinedType(oldC.UserDefinedType) : null;
                                             }

                                             return c;
                                         })
                                     .ToList();

            // Validation runs before any stored column is removed, so a failure leaves the column
            // set untouched.
            this.ValidateColumns(item.ID, new List<CrossRuntime.ColumnContract.IColumnContract>(columns));

            foreach (var existingColumn in existingColumns)
            {
                // Take a snapshot item storing A and B whose new data has a and C. A is removed
                // because it matches a, B stays with its user-defined type cleared, and a and C
                // are added below. For an item that is not snapshot, incremental or API append,
                // both A and B would be removed.
                if (!retainDataTypeUnoptimisations || columns.Any(column => column.Name.Equals(existingColumn.Name, System.StringComparison.OrdinalIgnoreCase)))
                {
                    this.ColumnsDbSet.Remove(existingColumn);
                }
                else if (!retainUserDefinedType)
                {
                    // This branch runs only when retainDataTypeUnoptimisations is true, so
                    // retainUserDefinedType is false here and every kept column loses its
                    // user-defined type.
                    existingColumn.UserDefinedType = null;
                }
            }

            foreach (var column in columns)
            {
                var c = new Column()
                        {
                            Name = column.Name,
                            Type = column.Type,
                            UserDefinedType = column.UserDefinedType,
                            ItemID = item.ID,
                        };
                item.Columns.Add(c);
            }
        }

        private void ValidateColumns(int itemID, IList<CrossRuntime.ColumnContract.IColumnContract> columns)
        {
            var validationMessages = new List<Message>();

            var processed = new List<CrossRuntime.ColumnContract.IColumnContract>();
            foreach (var column in columns)
            {
                // Names are compared trimmed and case-insensitively, so "Id" and " ID" clash. Each
                // repeat after the first adds one NOT_UNIQUE message.
                if (processed.Any(c => c.Name.Trim().Equals(column.Name.Trim(), System.StringComparison.OrdinalIgnoreCase)))
                {
                    validationMessages.Add(new Message("Name", $"NOT_UNIQUE:{column.Name}"));
                }

                validationMessages.AddRange(column.GetValidationMessages());

                processed.Add(column);
            }

            if (validationMessages.Count > 0)
            {
                // All messages are gathered first and thrown together in one report keyed by the
                // item ID.
                throw new NotValidException(new Report("Columns", itemID.ToString(), validationMessages));
            }
        }

        private string UnoptimisedUserDefinedType(string currentUserDefinedType)
        {
            if (currentUserDefinedType == null)
            {
                return null;
            }

            // A user-defined type starting with any listed width-optimisation prefix is cut to its
            // first character. The exact value UI, in any case, is kept whole, and null or other
            // values pass through unchanged.
            if (Dorlavex.Constants.Sync.Constants.COLUMN_WIDTH_OPTIMISATION_PREFIXES.Any(prefix => currentUserDefinedType.StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase))
                && !currentUserDefinedType.Equals("UI", System.StringComparison.OrdinalIgnoreCase))
            {
                return currentUserDefinedType.Substring(0, 1);
            }

            return currentUserDefinedType;
        }
    }
}
