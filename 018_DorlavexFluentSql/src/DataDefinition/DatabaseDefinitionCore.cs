/*
 * Shared state and rendering for the database builder chain. Each stage stores the name plus
 * copied lists of data and log file specifications. SQL assembles the CREATE DATABASE text from
 * them and adds file clauses only when data files exist.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.DataDefinition
{
    public class DatabaseDefinitionCore
    {
        protected readonly Identifier _name;
        protected readonly List<Filespec> _filespecs;
        protected readonly List<Filespec> _logFilespecs;

        protected DatabaseDefinitionCore(Identifier name, IEnumerable<Filespec> filespecs, IEnumerable<Filespec> logFilespecs)
        {
            _name = name;
            // ToList copies the incoming sequences, so later changes to a caller's array do not
            // alter this definition.
            _filespecs = filespecs.ToList();
            _logFilespecs = logFilespecs.ToList();
        }

        public string SQL
        {
            get
            {
                var parts = new List<Maybe<string>> { $"CREATE DATABASE {_name}", FilespecPart }
                    .Choose();

                return string.Join(" \r\n", parts) ?? "";
            }
        }

        private Maybe<string> FilespecPart
        {
            get
            {
                // Without data files, the whole file clause is omitted, including any log files.
                if (!_filespecs.Any())
                {
                    return Maybe<string>.None;
                }

                var logPart = _logFilespecs.Any() ? Maybe.From("LOG ON " + string.Join(",\r\n", _logFilespecs.Select(f => f.SQL))) : Maybe<string>.None;

                // Example with data file A and log file L: "ON", then A's SQL, then "LOG ON "
                // followed by L's SQL, each on its own line. Several files are separated by a
                // comma and a line break.
                var parts = new List<Maybe<string>>
                {
                    "ON",
                    string.Join(",\r\n", _filespecs.Select(f => f.SQL)),
                    logPart
                }
                .Choose();

                return string.Join("\r\n", parts) ?? "";
            }
        }

        public string ToSQLOrError()
        {
            // Only appends the statement terminator to SQL.
            return SQL + ";";
        }
    }
}
