/*
 * Entity for a Region row, with the organisations and SQL servers placed in it.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Cloud.Entities
{
    public class Region
    {
        public Region()
        {
            // Both collections start empty, so a new region can be filled before it is saved.
            Organisations = new HashSet<Organisation>();
            SqlServers = new HashSet<SqlServer>();
        }

        public int ID { get; set; }
        public string Name { get; set; }

        public virtual ICollection<Organisation> Organisations { get; set; }
        public virtual ICollection<SqlServer> SqlServers { get; set; }
    }
}
