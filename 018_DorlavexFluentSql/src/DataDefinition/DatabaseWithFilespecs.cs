/*
 * Database definition after data files are given. LogOn adds log file specifications and keeps the
 * name and data files.
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.DataDefinition
{
    public class DatabaseWithFilespecs : DatabaseDefinitionCore
    {
        internal DatabaseWithFilespecs(Identifier name, IEnumerable<Filespec> filespecs, IEnumerable<Filespec> logFilespecs)
            : base(name, filespecs, logFilespecs)
        {
        }

        public DatabaseWithLogFilespecs LogOn(params Filespec[] filespecs) => new DatabaseWithLogFilespecs(_name, _filespecs, filespecs);
    }
}
