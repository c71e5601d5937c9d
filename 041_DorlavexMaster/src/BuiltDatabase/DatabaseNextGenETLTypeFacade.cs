/*
 * Stores the NextGenETLType enum as a database option under the key "NextGenETLType" and reads it
 * back by member name.
 */
using System;
using System.Data.SqlClient;
using Dorlavex.Database.Options;
using Dorlavex.Master.Constants;
using Shared.Sql.Connection;

namespace Dorlavex.Master.BuiltDatabase
{
    public class DatabaseNextGenETLTypeFacade : AbstractDatabaseOptionFacade<NextGenETLType>
    {
        public DatabaseNextGenETLTypeFacade(IWrappedDBConnection connectionToDatabase) : base(connectionToDatabase)
        {
        }

        protected override string OptionKey => "NextGenETLType";

        protected override NextGenETLType ConvertValueFromString(string value)
        {
            // A missing option reads as Unknown. A stored name is matched ignoring case, and a
            // name that matches no member makes Enum.Parse throw.
            return value == null ? NextGenETLType.Unknown : (NextGenETLType)Enum.Parse(typeof(NextGenETLType), value, true);
        }
    }
}
