/*
 * Entry point for naming a table, with optional database and schema parts, and attaching column
 * definitions to it. The Create overloads all funnel into the three-part form, which turns each
 * name into an Identifier and returns a TableDefinition, the subclass that adds aliasing and
 * hints. A plain string converts implicitly to a table with no columns, and the indexer hands out
 * Column objects bound to this table.
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;
using CSharpFunctionalExtensions;

namespace Dorlavex.FluentSql.DataDefinition
{
    public class Table : TableDefinitionCore
    {
        public static TableDefinition Create(
            string database,
            string schema,
            string tableOrView,
            params IResult<ColumnDefinition, Error>[] columnDefinitions)
        {
            // The predicate rejects null and empty strings, which is how the shorter overloads
            // below can pass "" to leave out the database or schema part.
            var db = Identifier.CreateOptional(d => !string.IsNullOrEmpty(d), database);
            var sch = Identifier.CreateOptional(s => !string.IsNullOrEmpty(s), schema);
            var tv = Identifier.Create(tableOrView);

            // The .Value reads take the identifiers out of their results; the table name is
            // required while database and schema stay optional.
            return new TableDefinition(db.Value, sch.Value, tv.Value, columnDefinitions);
        }

        public static TableDefinition Create(
            string schema,
            string tableOrView,
            params IResult<ColumnDefinition, Error>[] columnDefinitions)
            => Create("", schema, tableOrView, columnDefinitions);

        /// <summary>
        /// With both outer parts given as "", the qualified name is just the table name.
        /// </summary>
        public static TableDefinition Create(
            string tableOrView,
            params IResult<ColumnDefinition, Error>[] columnDefinitions)
            => Create("", "", tableOrView, columnDefinitions);

        internal Table( 
            TableIdentifier tableIdentifier,
            IEnumerable<IResult<ColumnDefinition, Error>> columnDefinitions,
            IEnumerable<TableHint> hints,
            IEnumerable<TableOption> options)
           : base( tableIdentifier, columnDefinitions, hints, options)
        { }

        /// <summary>
        /// Lets a bare table name be used wherever a Table is expected; the result has no column
        /// definitions.
        /// </summary>
        public static implicit operator Table(string tableName) => Create(tableName);

        /// <summary>
        /// Each access creates a new Column tied to this table instance.
        /// </summary>
        public Column this[ Identifier columnName] => new Column(this, columnName);

        /// <summary>
        /// Alias when one is set, otherwise the qualified name; see TableIdentifier.
        /// </summary>
        internal string ShortIdentifier => _tableIdentifier.ShortIdentifier;
        internal string QualifiedName => _tableIdentifier.QualifiedName;
    }
}
