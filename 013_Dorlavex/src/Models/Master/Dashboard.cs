/*
 * Entity for a dashboard made of ordered lines of widgets, with its owner, last modifier, optional
 * solution and related subscriptions, folders, activity logs and comments. Permission helpers
 * combine the user's profile flags, ownership and the user's dashboard list. Two helpers keep the
 * Position values of the lines sequential after a removal or a reorder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Models.Master
{
    public class Dashboard
    {
        public Dashboard()
        {
            this.Lines = new HashSet<Line>();
            this.Subscribes = new HashSet<Subscribe>();
            this.UserDashboards = new HashSet<UserDashboard>();
            this.Folders = new HashSet<Folder>();
            this.LogActivities = new HashSet<LogActivity>();
            this.Comments = new HashSet<Comment>();
        }

        public int ID { get; set; }
        public int? OwnerID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int? ModifiedByID { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string Xml { get; set; }
        public int? SolutionID { get; set; }
        public string SolutionItemIdentifier { get; set; }
        public string ExternalID { get; set; }
        public DateTime? ExternalIDExpiresOn { get; set; }

        public virtual User ModifiedBy { get; set; }
        public virtual User Owner { get; set; }
        public virtual ICollection<Line> Lines { get; set; }
        public virtual ICollection<Subscribe> Subscribes { get; set; }
        public virtual ICollection<UserDashboard> UserDashboards { get; set; }
        public virtual ICollection<Folder> Folders { get; set; }
        public virtual ICollection<LogActivity> LogActivities { get; set; }
        public virtual ICollection<Comment> Comments { get; set; }
        public virtual Solution Solution { get; set; }

        /// <summary>
        /// Flattens the widgets of every line in the enumeration order of Lines, not in Position
        /// order.
        /// </summary>
        public IEnumerable<Widget> Widgets { get { return this.Lines.SelectMany(l => l.Widgets); } }

        public bool CanBeManagedBy(User user)
        {
            Profile profile = user.GetProfileOrDefault(false, false);

            // Managing any dashboard requires both ManageDashboards and SaveDashboard. The owner
            // needs only SaveDashboard.
            bool manageable = (profile.ManageDashboards && profile.SaveDashboard) ||
                (profile.SaveDashboard && this.OwnerID == user.ID);

            return manageable;
        }

        public LogRecent GetLogRecentEntry(User user)
        {
            // SingleOrDefault throws if the user holds more than one recent-log entry for this
            // dashboard.
            return user.LogRecents.SingleOrDefault(l => l.EntityType == "Dashboard" && l.EntityID == this.ID);
        }

        public bool IsAuthorised(User user)
        {
            return user.AllDashboards.Any(d => d.ID == this.ID);
        }

        public bool IsEditable(User user)
        {
            // A dashboard that belongs to a solution is not editable, whatever rights the user
            // has.
            return this.Solution == null && CanBeManagedBy(user);
        }

        /// <summary>
        /// Shifts every other line at or after the removed line's position down by one. With
        /// positions 0,1,2,3 and the line at 1 removed, the rest become 0,1,2. The removed line is
        /// excluded by ID and keeps its own Position.
        /// </summary>
        public void RemoveFromSequence(Line line)
        {
            var other = this.Lines.Where(x => x.ID != line.ID).OrderBy(x => x.Position);

            foreach (var t in other)
            {
                if (t.Position >= line.Position)
                    t.Position--;
            }
        }

        /// <summary>
        /// Renumbers all lines as 0,1,2,... following their current Position order, so gaps such as
        /// 0,2,5 close to 0,1,2. Ties keep their enumeration order.
        /// </summary>
        public void RepositionLines()
        {
            var lineNum = 0;
            foreach (var t in this.Lines.OrderBy(x => x.Position))
            {
                t.Position = lineNum;
                lineNum++;
            }
        }
    }
}
