/*
 * Stores one numbered version of a connector's settings: channel, branch, bundle, configuration
 * and parameters text, a comment, when and by whom it was modified, and the runs made from it.
 */
namespace Dorlavex.Models.Master
{
    using System;
    using System.Collections.Generic;

    public partial class DorlavexConnectVersion
    {
        public DorlavexConnectVersion()
        {
            // An empty run set lets a new version be created and saved before any run exists.
            this.DorlavexConnectRuns = new HashSet<DorlavexConnectRun>();
        }

        public int ID { get; set; }
        public int DorlavexConnectID { get; set; }
        /// <summary>
        /// Nullable, so a version can have no earlier version linked.
        /// </summary>
        public Nullable<int> PreviousVersionID { get; set; }
        public int Version { get; set; }
        public string Comment { get; set; }
        public System.DateTimeOffset ModifiedAt { get; set; }
        public Nullable<int> ModifiedBy { get; set; }
        public string Channel { get; set; }
        public string Branch { get; set; }
        public string Bundle { get; set; }
        public string Configuration { get; set; }
        public string Parameters { get; set; }

        public virtual ICollection<DorlavexConnectRun> DorlavexConnectRuns { get; set; }
        public virtual DorlavexConnect DorlavexConnect { get; set; }
        public virtual User User { get; set; }
    }
}
