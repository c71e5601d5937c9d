/*
 * Exposes one data item entity and adds column mappings from the data item's table to dimensions.
 * Both mapping methods fetch the table's columns through the supplied getColumns function. They
 * then check that the column exists and is not already mapped, and append a locked Mapping whose
 * Column is the column's index in that list. MapLinkField also requires the data item to belong to
 * the target dimension. GetMappedColumnName reads a mapping back by dimension id.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Database.Metadata;
using Dorlavex.ETL;
using Dorlavex.Master.Models.Project;
using Shared.Sql;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Databases.Design
{
    public class DataItemWrapper
    {
        /// <summary>
        /// Every column name comparison in this class goes through this comparer, so its idea of
        /// equality decides both the column lookups and the duplicate checks.
        /// </summary>
        private IEqualityComparer<SqlColumnName> _columnNameComparer = new SqlColumnNameComparer();

        internal DataItemWrapper(DataItems dataItem)
        {
            DataItem = dataItem;
        }

        private DataItems DataItem { get; }

        public int Id => DataItem.id;

        public string Name => DataItem.name;

        public Maybe<Guid> CorrelationId {
            get => DataItem.correlationId.HasValue ? Maybe.From(DataItem.correlationId.Value) : Maybe.None;
            set => DataItem.correlationId = value == Maybe.None ? (Guid?)null : value.GetValueOrThrow();
        }

        public Result MapLinkField(SqlColumnName fromColumnName, AbstractDimension toDimension, Func<string, IList<Column>> getColumns)
        {
            // Columns are fetched before any validation, so getColumns runs even when the mapping
            // is then rejected.
            var columns = getColumns(DataItem.tableName);

            // The membership check runs first and the column checks second. The first failure
            // short-circuits, and Tap runs only when both pass.
            return ValidateDataItemBelongsToDimension(toDimension)
                .Bind(() => ValidateMapping(fromColumnName, columns))
                .Tap(() =>
                {
                    // The column index comes from the fetched list: if the matching column is
                    // third in the list, Column is 2.
                    var sqlColumn = columns.Single(column => _columnNameComparer.Equals(fromColumnName, column.Name));
                    var mapping = new Mapping
                    {
                        Column = columns.IndexOf(sqlColumn),
                        IsLinkField = true,
                        LinkID = toDimension.Id,
                        Name = fromColumnName.Value,
                        GlobalId = toDimension.GlobalId,
                        SourceDataType = (int)Dorlavex.Database.Metadata.Property.TypeFromSqlColumnType(sqlColumn.Type),
                        Type = "Dimension",
                        IsLocked = true
                    };
                    DataItem.mappings.Add(mapping);
                });
        }

        /// <summary>
        /// Unlike MapLinkField, this does not check membership in the target dimension, and it
        /// records a non-link mapping to the child dimension. DesignFacade.Map adds a parent
        /// dimension check before calling it.
        /// </summary>
        public Result Map(SqlColumnName fromColumnName, ChildDimension toChildDimension, Func<string, IList<Column>> getColumns)
        {
            var columns = getColumns(DataItem.tableName);

            return ValidateMapping(fromColumnName, columns)
                .Tap(() =>
                {
                    var sqlColumn = columns.Single(column => _columnNameComparer.Equals(fromColumnName, column.Name));
                    var mapping = new Mapping
                    {
                        Column = columns.IndexOf(sqlColumn),
                        IsLinkField = false,
                        LinkID = toChildDimension.Id,
                        Name = fromColumnName.Value,
                        GlobalId = toChildDimension.GlobalId,
                        SourceDataType = (int)Dorlavex.Database.Metadata.Property.TypeFromSqlColumnType(sqlColumn.Type),
                        Type = "Dimension",
                        IsLocked = true
                    };
                    DataItem.mappings.Add(mapping);
                });
        }

        public Maybe<SqlColumnName> GetMappedColumnName(AbstractDimension dimension)
        {
            // At most one mapping per dimension id is expected, because SingleOrDefault throws if
            // two mappings share the LinkID.
            var mapping = DataItem.mappings.SingleOrDefault(mapping => mapping.LinkID == dimension.Id);
            return mapping == null ? Maybe<SqlColumnName>.None : (SqlColumnName) mapping.Name;
        }

        private bool HasColumn(SqlColumnName columnName, IEnumerable<Column> columns)
        {
            // SingleOrDefault throws, rather than returning true, if the comparer matches more
            // than one column.
            var column = columns.SingleOrDefault(column => _columnNameComparer.Equals(columnName, column.Name));
            return column != null;
        }

        private bool IsColumnMapped(SqlColumnName columnName)
        {
            // Names are matched across all mappings, whatever their target, so a column can be
            // mapped only once per data item.
            return DataItem.mappings.Any(m => _columnNameComparer.Equals(columnName, (SqlColumnName)m.Name));
        }

        private Result ValidateMapping(SqlColumnName fromColumnName, IEnumerable<Column> columns)
        {
            return !HasColumn(fromColumnName, columns)
                ? Result.Failure($"Column '{fromColumnName}' does not exist on the data item '{Name}'.")
                : IsColumnMapped(fromColumnName)
                    ? Result.Failure($"Data item '{Name}' already has a mapping for column '{fromColumnName}'.")
                    : Result.Success();
        }

        private Result ValidateDataItemBelongsToDimension(AbstractDimension toDimension)
        {
            return toDimension.DataItems.Any(di => di.Id == this.Id)
                ? Result.Success()
                : Result.Failure($"Data item '{Name}' does not belong to the dimension '{toDimension.Name}'.");
        }
    }
}
