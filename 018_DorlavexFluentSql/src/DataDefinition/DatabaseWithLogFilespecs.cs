/*
 * Last stage of the database builder chain, holding the name, data files and log files, with no
 * further steps of its own.
 */
using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.DataDefinition
{
    public class DatabaseWithLogFilespecs : DatabaseDefinitionCore
    {
        internal DatabaseWithLogFilespecs(Identifier name, IEnumerable<Filespec> filespecs, IEnumerable<Filespec> logFilespecs)
            : base(name, filespecs, logFilespecs)
        {
        }
    }
}
