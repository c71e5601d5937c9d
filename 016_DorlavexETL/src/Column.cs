using Shared.Sql;

namespace Dorlavex.ETL
{
    /// <summary>
    /// One column of a SQL Server table or view: its name and its type as the catalog reports it.
    /// </summary>
    public class Column
    {
        public Column(SqlColumnName name, ColumnType type)
        {
            Name = name;
            Type = type;
        }

        public SqlColumnName Name { get; }

        public ColumnType Type { get; }
    }
}
