/*
 * Holds the parts of a table name, database, schema, table or view and an optional alias, and
 * renders them for SQL. QualifiedName joins the parts present with dots, SQL appends "AS alias",
 * and ShortIdentifier gives the alias or else the qualified name. Instances are not changed after
 * construction; WithAlias returns a copy.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using System.Linq;

namespace Dorlavex.FluentSql.DataDefinition
{
    public class TableIdentifier : ISQLElement
    {
        private readonly Maybe<Identifier> _database;
        private readonly Maybe<Identifier> _schema;
        private readonly Identifier _tableOrView;
        /// <summary>
        /// The initializer is always overwritten by the constructor.
        /// </summary>
        private readonly Maybe<Identifier> _alias = Maybe<Identifier>.None;

        internal TableIdentifier(
            Maybe<Identifier> database,
            Maybe<Identifier> schema,
            Identifier tableOrView,
            Maybe<Identifier> alias
        )
        {
            _database = database;
            _schema = schema;
            _tableOrView = tableOrView;
            _alias = alias;
        }

        internal TableIdentifier WithAlias( Identifier alias )
        {
            // The original instance keeps its alias; only the copy gets the new one.
            return new TableIdentifier( _database, _schema, _tableOrView, alias );
        }

        internal string ShortIdentifier => _alias.Map( a => a.ToString()).GetValueOrDefault( QualifiedName );

        internal string QualifiedName
        {
            get
            {
                // A missing schema becomes an empty segment only when a database is set, keeping
                // the three-part shape: database D, no schema, table T gives D..T, schema S alone
                // gives S.T, and neither gives T.
                var name = new List<Maybe<string>>
                               {
                                   _database.Map(d => $"{d}"),
                                   _schema.Map(s => $"{s}").Or(_database.Map(d => ""))
                               };
                name.Add(_tableOrView.ToString());

                var qualifiedName = name.Choose();

                return string.Join(".", qualifiedName) ?? "";
            }
        }

        public string SQL
        {
            get
            {
                var sql = new List<Maybe<string>>{
                    QualifiedName,
                    _alias.Map(a => $"AS {a}")
                }.Choose();
                // Without an alias this is the qualified name alone; with alias x it ends in "AS
                // x".
                return string.Join( " ", sql ) ?? "";
            }
        }

        /// <summary>
        /// A leaf element: it never yields any children.
        /// </summary>
        public IEnumerable<ISQLElement> Children
        {
            get
            {
                yield break;
            }
        }
    }
}
