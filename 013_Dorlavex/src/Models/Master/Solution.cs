/*
 * Represents a solution that groups dashboards, databases, exports, favourites, sources, custom
 * period types and connects under one owning user, and can hand ownership to another user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorlavex.Models.Master
{
    public class Solution
    {
        /// <summary>
        /// Collections start empty so a new solution can be walked, for example by
        /// ChangeOwnershipTo, before anything is loaded into it.
        /// </summary>
        public Solution()
        {
            Dashboards = new HashSet<Dashboard>();
            Databases = new HashSet<Database>();
            Exports = new HashSet<Export>();
            Favourites = new HashSet<Favourite>();
            SolutionSources = new HashSet<SolutionSource>();
            CustomPeriodTypes = new HashSet<CustomPeriodType>();
            DorlavexConnects = new HashSet<DorlavexConnect>();
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int OwnerID { get; set; }
        public DateTime InstallDate { get; set; }
        public DateTime VersionDate { get; set; }
        public bool Linked { get; set; }
        public string Mapping { get; set; }

        public virtual ICollection<Dashboard> Dashboards { get; set; }
        public virtual ICollection<Database> Databases { get; set; }
        public virtual ICollection<Export> Exports { get; set; }
        public virtual ICollection<Favourite> Favourites { get; set; }
        public virtual User Owner { get; set; }
        public virtual ICollection<SolutionSource> SolutionSources { get; set; }
        public virtual ICollection<CustomPeriodType> CustomPeriodTypes { get; set; }
        public virtual ICollection<DorlavexConnect> DorlavexConnects { get; set; }

        /// <summary>
        /// Sets the new owner on the solution and on each of its favourites and dashboards, and
        /// leaves exports, databases and the other collections as they are. It assigns only the
        /// Owner navigation, not OwnerID. A null user throws ArgumentNullException before anything
        /// changes.
        /// </summary>
        public void ChangeOwnershipTo(User user)
        {
            if (user == null) throw new ArgumentNullException();

            Owner = user;

            foreach (var favourite in Favourites)
            {
                favourite.Owner = user;
            }

             foreach (var dashboard in Dashboards)
            {
                dashboard.Owner = user;
            }
        }
    }
}
