/*
 * Entry point for CREATE DATABASE. Create builds the definition from a name with empty data and
 * log file lists. On moves to a definition carrying data file specifications.
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.DataDefinition
{
    public class Database : DatabaseDefinitionCore
    {
        public static Database Create(string name) => new Database(Identifier.Create(name).Value);

        internal Database(Identifier name)
            : base(name, new List<Filespec>(), new List<Filespec>())
        {
        }

        public DatabaseWithFilespecs On(params Filespec[] filespecs) => new DatabaseWithFilespecs(_name, filespecs, _logFilespecs);
    }
}
