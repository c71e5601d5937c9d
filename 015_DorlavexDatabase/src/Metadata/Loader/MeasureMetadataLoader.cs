/*
 * Loads measures from the Functions table, flagging as scalar each measure whose Source is a known
 * scalar name wrapped in parentheses. The result is sorted by a SortOrder column when the table
 * has one; that column is probed once per loader instance and cached.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CSharpFunctionalExtensions;
using Shared.Sql.Connection;

namespace Dorlavex.Database.Metadata.Loader
{
    internal class MeasureMetadataLoader : MetadataLoader<Measure>
    {
        private readonly List<Scalar> _scalars;
        private bool? _sortOrderColumnExists;

        protected override string TableName => "Functions";
        protected override string ColumnNames
        {
            get
            {
                IEnumerable<string> columns = new List<Maybe<string>>
                {
                    "ID",
                    GlobalIDColumnName,
                    "Name",
                    "Source",
                    "FormatStr",
                }.Choose();

                return string.Join(", ", columns);
            }
        }

        public MeasureMetadataLoader(IWrappedSqlConnection databaseConnection, IEnumerable<Scalar> scalars) : base(databaseConnection)
        {
            _scalars = scalars.ToList();
        }

        /// <summary>
        /// A scalar named Rate matches only a Source of exactly "(Rate)". A null FormatStr becomes
        /// an empty string.
        /// </summary>
        protected override Measure MapRowToModel(DataRow dataRow)
        {
            return new Measure
            {
                ID = (int)dataRow["ID"],
                GlobalID = ParseGlobalID(dataRow),
                Name = (string)dataRow["Name"],
                Source = (string)dataRow["Source"],
                Format = dataRow["FormatStr"].ToString(),
                IsScalar = _scalars.Any(s => $"({s.Name})" == (string)dataRow["Source"])
            };
        }

        /// <summary>
        /// Yields "ORDER BY SortOrder" when the column exists. Otherwise it yields the base value,
        /// an empty string, so the query stays unordered.
        /// </summary>
        protected override string OrderByClause => SortOrderColumnName.Map(name => "ORDER BY " + name).Or(base.OrderByClause).Value;
        /// <summary>
        /// The assignment inside the cast stores the probe result, so the column check runs only on
        /// first access.
        /// </summary>
        private bool SortOrderColumnExists => _sortOrderColumnExists ?? (bool)(_sortOrderColumnExists = MetadataLoader.SortOrderColumnExistsForTable(DatabaseConnection, TableName));
        private Maybe<string> SortOrderColumnName => SortOrderColumnExists ? (Maybe<string>)"SortOrder" : Maybe<string>.None;
    }
}
