/*
 * Holds an organisation's core and user database names, with DatabaseNames kept as their running
 * union.
 */
using Dorlavex.Cloud.Models;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Loggers
{
    public class DatabasesMap
    {
        public DatabasesMap(HashSet<string> coreDatabases, Organisation organisation)
        {
            CoreDatabases = coreDatabases;
            // This is a copy, so adding user names never touches the core set passed in.
            DatabaseNames = new HashSet<string>(coreDatabases);
            Organisation = organisation;
        }

        public HashSet<string> CoreDatabases { get; set; }

        private IEnumerable<Database> userDatabases;

        public IEnumerable<Database> UserDatabases
        {
            get => userDatabases;
            set 
            { 
                userDatabases = value;
                // Each set adds names and removes none, so names from an earlier UserDatabases
                // value stay.
                DatabaseNames.UnionWith(value.Select(d => d.Name));
            }
        }
        public HashSet<string> DatabaseNames { get; }

        public Organisation Organisation { get; set; }
    }
}
