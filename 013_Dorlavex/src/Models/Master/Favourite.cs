/*
 * Models a saved view and adds the logic that reads it. The stored Xml is parsed into a QueryXml
 * on each access, which feeds the description, the alert-or-favourite choice when looking up the
 * user's recent-log entry, and column naming. Access checks combine the user's profile flags,
 * ownership, shares, folder links and any solution link. The unread count uses the recent-log
 * entry's LastOpened time as its cut-off. GetColumnNamePrefix is static and picks a result column
 * name from the chart summary type and view mode.
 */
namespace Dorlavex.Models.Master
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dorlavex.Database.Metadata;
    using Dorlavex.Extensions;
    using Dorlavex.QueryModels;

    public partial class Favourite
    {
        /// <summary>
        /// All five collections start empty, so Comments.Any() and the folder and share checks work
        /// on a new instance.
        /// </summary>
        public Favourite()
        {
            this.AlertCaches = new HashSet<AlertCache>();
            this.Subscribes = new HashSet<Subscribe>();
            this.UserFavourites = new HashSet<UserFavourite>();
            this.Folders = new HashSet<Folder>();
            this.Comments = new HashSet<Comment>();
        }
        public int ID { get; set; }
        public int? OwnerID { get; set; }
        public string Name { get; set; }
        public int DatabaseID { get; set; }
        public string Xml { get; set; }
        public string ReportProcedure { get; set; }
        public int? Sequence { get; set; }
        public System.DateTime ModifiedOn { get; set; }
        public int? SolutionID { get; set; }
        public string SolutionItemIdentifier { get; set; }
        public string ExternalID { get; set; }
        public DateTime? ExternalIDExpiresOn { get; set; }

        public virtual ICollection<AlertCache> AlertCaches { get; set; }
        public virtual Database Database { get; set; }
        public virtual User Owner { get; set; }
        public virtual ICollection<Subscribe> Subscribes { get; set; }
        public virtual ICollection<UserFavourite> UserFavourites { get; set; }
        public virtual ICollection<Folder> Folders { get; set; }
        public virtual ICollection<Comment> Comments { get; set; }
        public virtual Solution Solution { get; set; }
    }

    public partial class Favourite
    {
        /// <summary>
        /// If the parsed QueryXml or its Fave is null, this yields null instead of throwing.
        /// </summary>
        public string Description => QueryXml?.Fave?.Notes;
        public bool HasComments => Comments.Any();
        /// <summary>
        /// Parses Xml again on every access, so each use sees the current Xml text.
        /// </summary>
        public QueryXml QueryXml => QueryXml.FromXml(Xml);

        /// <summary>
        /// A user whose profile has ManageFavourites can manage any favourite. One with only
        /// SaveFavourite can manage only favourites they own. Anyone else gets false.
        /// </summary>
        public bool CanBeManagedBy(User user)
        {
            var profile = user.GetProfileOrDefault(false, false);

            if (profile.ManageFavourites) return true;

            if (profile.SaveFavourite)
            {
                // OwnerID is nullable, so a favourite with no owner never matches and returns
                // false here.
                return OwnerID == user.ID; 
            }

            return false;
        }

        /// <summary>
        /// Get the LogRecent entry for this saved view and the passed in user, if one exists.
        /// </summary>
        public LogRecent GetLogRecentEntry(User user)
        {
            // For this favourite, gets a log entry for the user entity
            return user.LogRecents.SingleOrDefault(l => l.EntityType == (QueryXml.IsAlert() ? "Alert" : "Favourite")
                                                        && l.EntityID == ID);
        }

        /// <summary>
        /// Returns the folders the current user can access for this fave
        /// </summary>
        public List<string> Groups(User user)
        {
            var g = new List<string>();
            // A favourite can fall into several groups. For example, if it is owned by the user
            // and also shared with them, the list starts as Personal, Shared.
            if (OwnerID == user.ID) g.Add("Personal");
            if (user.UserFavourites.Any(uf => uf.FavouriteID == ID)) g.Add("Shared");

            foreach(var ufg in user.UserFolders)
            {
                // Each of the user's folders that also holds this favourite adds its folder name,
                // so two linked folders with the same name add that name twice.
                if (Folders.Any(fg => fg.ID == ufg.FolderID)) g.Add(ufg.Folder.Name);
            }

            return g;
        }

        public bool IsAuthorised(User user)
        {
            // Authorisation is membership by ID in the user's AllFavourites set.
            return user.AllFavourites.Any(f => f.ID == ID);
        }

        /// <summary>
        /// Determine whether this Save is editable (i.e. not from a solution) by the user
        /// </summary>
        public bool IsEditable(User user)
        {
            // A favourite linked to a solution is never editable, even by a user with
            // ManageFavourites.
            return Solution == null && CanBeManagedBy(user);
        }

        public int NumUnreadComments(User user)
        {
            // Returns early when there are no comments, which also skips parsing Xml for the log
            // lookup.
            if (!HasComments) return 0;

            var userFavLogRecentEntry = GetLogRecentEntry(user);

            if (userFavLogRecentEntry != null)
            {
                // Counts only other users' comments created strictly after LastOpened. A comment
                // stamped exactly at LastOpened, or any comment by this user, is not counted.
                return Comments.Count(c => c.CreatedOn > userFavLogRecentEntry.LastOpened && c.CreatedByID != user.ID);
            }

            // With no recent-log entry, every comment written by another user counts as unread.
            return Comments.Count(c => c.CreatedByID != user.ID);
        }

        /// <summary>
        /// Returns a name for the chosen summary column. For every summary type except Sum, it is
        /// built from fixed words plus the view's stream or first variance stream, depending on
        /// mode.
        /// </summary>
        public static string GetColumnNamePrefix(TableResult tableResult, QueryXml queryXml, IEnumerable<Stream> databaseMetadataStreams)
        {
            var mode = queryXml.View.Mode;
            var stream = queryXml.View.Stream;

            var chartType = queryXml.Chart.Options["Summary"];

            // Null when the view has no variance streams. C# concatenation then treats it as
            // empty, so the Variance case gives plain "Variance", while the Stream-mode
            // VarianceStream case returns null.
            var varianceStream = queryXml.View.VarianceStreams.Any() ? queryXml.View.VarianceStreams.FirstOrDefault().Name : null;
       
            // Replaces only the first double space in each column name with one space, so "Average
            // Sales" becomes "Average Sales". The query is lazy and runs only when the Sum balance
            // branch enumerates it.
            var columnNames = tableResult.Columns.Select(c => new System.Text.RegularExpressions.Regex("  ").Replace(c.Name, " ", 1));

            string columnName;

            switch (chartType)
            {
                case "Sum":
                    columnName = "Total";
                    // Single throws unless exactly one metadata stream has the view's stream name.
                    // This lookup runs for every Sum chart, even when a PeriodStream or
                    // PeriodVariance mode later replaces the result.
                    if (databaseMetadataStreams.Single(metadataStream => metadataStream.Name == stream).IsBalance)
                    {
                        var rejectedColumnPrefixes = new string[] { "Average", "Minimum", "Maximum", "Count" };
                        // Takes the first column not starting with an aggregate word. First throws
                        // if every column does.
                        columnName = columnNames.Where(cn => !rejectedColumnPrefixes.Any(rcp => cn.StartsWith(rcp))).First();
                    }
                    // The mode checks run after the balance lookup, so they override it. For
                    // example, with mode PeriodStream and stream Sales, the result is "Sales
                    // Total".
                    if (mode == "PeriodStream") columnName = stream + " Total";
                    if (mode == "PeriodVariance") columnName = "Current Total";
                    break;
                case "Average":
                    columnName = "Average";
                    if (mode == "PeriodStream") columnName = "Average " + stream + " Total";
                    if (mode == "PeriodVariance") columnName = "Average Current Total";
                    break;
                case "Maximum":
                    columnName = "Maximum";
                    if (mode == "PeriodStream") columnName = "Maximum " + stream + " Total";
                    if (mode == "PeriodVariance") columnName = "Maximum Current Total";
                    break;
                case "Minimum":
                    columnName = "Minimum";
                    if (mode == "PeriodStream") columnName = "Minimum " + stream + " Total";
                    if (mode == "PeriodVariance") columnName = "Minimum Current Total";
                    break;
                case "Current":
                    // Only PeriodVariance reverses the word order, giving "Total Current".
                    columnName = mode == "PeriodVariance" ? "Total Current" : "Current";
                    break;
                case "Previous":
                    columnName = mode == "PeriodVariance" ? "Total Previous" : "Previous";
                    break;
                case "Variance":
                    // PeriodStream or PeriodVariance gives "Total Variance". Stream mode puts the
                    // variance stream name directly before "Variance" with no space. Any other
                    // mode gives "Variance".
                    columnName = (mode == "PeriodStream" || mode == "PeriodVariance" 
                        ? "Total " 
                        : mode == "Stream" ? varianceStream : "") 
                        + "Variance";
                    break;
                case "% Variance":
                   columnName = (mode == "PeriodStream" || mode == "PeriodVariance" 
                        ? "Total " 
                        : mode == "Stream" ? varianceStream : "") + 
                        "% Variance";
                    break;
                case "Stream":
                    // With mode PeriodStream and stream Sales, this gives "Total Sales". Otherwise
                    // it is the stream name alone.
                    columnName = mode == "PeriodStream" ? "Total " + stream : stream;
                    break;
                case "VarianceStream":
                    columnName = mode == "PeriodStream" ? "Total " + varianceStream : varianceStream;
                    break;
                // Any other summary value falls here. Several ifs apply in order, and at most one
                // mode matches, so PeriodStream with stream Sales gives "Count Total Sales".
                default:
                    columnName = "Count";
                    if (mode == "Variance") columnName = "Count Current";
                    if (mode == "Stream") columnName = "Count Variance";
                    if (mode == "PeriodStream") columnName = "Count Total " + stream;
                    if (mode == "PeriodVariance") columnName = "Count Total Current";
                    break;
            }
            return columnName;
        }
    }
}
