/*
 * Turns an IndexInformation into a SQL Server create index statement and runs it on the connection
 * given at construction, with that fixed command timeout. Create returns early for an index of
 * type None or with no columns; otherwise it executes what GetCreateStatement builds.
 * GetCreateStatement is static and uses no connection, so it can produce the text alone. Schema,
 * object, index and column names all go through QuoteIdentifier.
 */
using System;
using System.Linq;
using Shared.Extensions;
using Shared.Sql.Connection;

namespace Shared.Sql
{
    /// <summary>
    /// Creates the index an <see cref="IndexInformation"/> describes.
    /// </summary>
    public class IndexCreator
    {
        public IndexCreator(IWrappedSqlConnection sqlConnection, TimeSpan timeout)
        {
            SqlConnection = sqlConnection ?? throw new ArgumentNullException(nameof(sqlConnection));
            Timeout = timeout;
        }

        private IWrappedSqlConnection SqlConnection { get; }

        private TimeSpan Timeout { get; }

        public void Create(IndexInformation index)
        {
            // No index wanted, or no columns to index (a full-load item): nothing to create.
            if (index.Type == IndexType.None || index.Columns == null || index.Columns.Count == 0)
            {
                return;
            }

            SqlConnection.ExecuteSqlCommand(GetCreateStatement(index), Timeout);
        }

        public static string GetCreateStatement(IndexInformation index)
        {
            var table = index.ObjectSchema.QuoteIdentifier() + "." + index.ObjectName.QuoteIdentifier();
            var columns = string.Join(", ", (index.Columns ?? Enumerable.Empty<string>()).Select(c => c.QuoteIdentifier()));
            var unique = index.IsUnique ? "unique " : string.Empty;
            // Every type other than Clustered, Nonclustered included, is written here as
            // nonclustered.
            var kind = index.Type == IndexType.Clustered ? "clustered" : "nonclustered";
            // The enum name is upper-cased, e.g. Page gives " with (data_compression = PAGE)".
            var compression = $" with (data_compression = {index.DataCompressionType.ToString().ToUpperInvariant()})";

            // A non-unique columnstore index is written with no compression clause.
            if (index.Type == IndexType.ColumnStore)
            {
                // A unique index can't be a columnstore one: it is made a unique rowstore index.
                return index.IsUnique
                    ? $"create unique nonclustered index {index.Name.QuoteIdentifier()} on {table} ({columns}){compression}"
                    : $"create nonclustered columnstore index {index.Name.QuoteIdentifier()} on {table} ({columns})";
            }

            return $"create {unique}{kind} index {index.Name.QuoteIdentifier()} on {table} ({columns}){compression}";
        }
    }
}
