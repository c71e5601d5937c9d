/*
 * One entry of a select list: a source column with an optional alias.
 */
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal class OutputColumn
    {
        public OutputColumn(Column sourceColumn)
        {
            SourceColumn = sourceColumn;
        }

        public OutputColumn(Column sourceColumn, Identifier title)
        {
            SourceColumn = sourceColumn;
            Title = title;
        }
        /// <summary>
        /// The protected parameterless constructor and setters let subclasses set the column and
        /// title themselves.
        /// </summary>
        protected OutputColumn() { }

        public Column SourceColumn { get; protected set; }

        public Identifier Title { get; protected set; }

        public static implicit operator OutputColumn(string identifier) => new OutputColumn((Column)identifier);

        /// <summary>
        /// Without a title only the column is written; with one it renders as column as title.
        /// </summary>
        public override string ToString()
        {
            if(Title == null)
                return SourceColumn.ToString();
            else
                return $"{SourceColumn} as {Title}";
        }
    }
}
