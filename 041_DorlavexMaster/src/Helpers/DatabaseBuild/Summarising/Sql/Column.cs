/*
 * Holds a SQL column name with an optional source alias. It renders as alias.name when an alias is
 * set, or as the bare name otherwise.
 */
using Shared.Sql;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.Sql
{
    internal class Column
    {
        public Column(Identifier name)
        {
            Name = name;
        }

        public Identifier SourceAlias { get; set; }

        public Identifier Name { get; }

        /// <summary>
        /// Lets plain strings and identifiers be used wherever a Column is expected. The alias
        /// stays unset until assigned.
        /// </summary>
        public static implicit operator Column(string identifier)
        {
            return new Column((Identifier)identifier);
        }

        public static implicit operator Column(Identifier identifier)
        {
            return new Column(identifier);
        }

        public override string ToString()
        {
            if (SourceAlias != null)
            {
                return $"{SourceAlias}.{Name}";
            }
            return Name.ToString();
        }
    }
}
