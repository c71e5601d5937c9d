/*
 * Holds one scheduled connector record: its name, description, schedule text, next run time and
 * optional solution link, with its versions, connector parameters and users as related
 * collections.
 */
namespace Dorlavex.Models.Master
{
    using System;
    using System.Collections.Generic;

    using Dorlavex.Models.Master;

    public partial class DorlavexConnect
    {
        /// <summary>
        /// The three collections start as empty hash sets, so code can add to or count related
        /// items on a new instance without a null check.
        /// </summary>
        public DorlavexConnect()
        {
            this.DorlavexConnectVersions = new HashSet<DorlavexConnectVersion>();
            this.ConnectorParameters = new HashSet<ConnectorParameter>();
            this.Users = new HashSet<User>();
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable, so a connector can be stored with no next run set.
        /// </summary>
        public Nullable<DateTimeOffset> NextRun { get; set; }
        public string Schedule { get; set; }
        public Nullable<int> SolutionID { get; set; }
        public string SolutionItemIdentifier { get; set; }
        
        public virtual ICollection<DorlavexConnectVersion> DorlavexConnectVersions { get; set; }
        public virtual Solution Solution { get; set; }
        public virtual ICollection<ConnectorParameter> ConnectorParameters { get; set; }
        public virtual ICollection<User> Users { get; set; }
    }
}
