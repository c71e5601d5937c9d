/*
 * A numbered version for a database, with item IDs, project and modification time.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Models.WebApi
{
    public class Version
    {
        public int DatabaseID { get; set; }
        public string DatabaseType { get; set; }
        public List<int> ItemIDs { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int Number { get; set; }
        public string Project { get; set; }
    }
}
