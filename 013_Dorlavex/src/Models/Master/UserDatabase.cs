using Newtonsoft.Json;
using Dorlavex.Master.Models;
using Dorlavex.Models.QueryExecution.DefaultQueries;
using Dorlavex.QueryModels;
using System;
using System.Linq;

namespace Dorlavex.Models.Master
{
    /// <summary>
    /// Link between a user and a database, carrying that user's default restriction, period and
    /// sub-database.
    /// </summary>
    [Serializable]
    public class UserDatabase : IUserDatabaseModel
    {
        public int UserID { get; set; }
        public int DatabaseID { get; set; }
        public int? DefaultPeriodID { get; set; }
        public string Split { get; set; }
        public int? Sequence { get; set; }
        public string SubDatabase { get; set; }
        public DateTime ModifiedOn { get; set; }
        public virtual Database Database { get; set; }
        public virtual DefinedPeriod DefaultPeriod { get; set; }
        public virtual User User { get; set; }

        /// <summary>
        /// The user's own Split takes priority. When it is empty, the database's "DefaultSplit"
        /// setting is used. If both are empty, the result is null.
        /// </summary>
        public Dorlavex.QueryModels.RestrictionXml SplitXml
        {
            get
            {
                if (!string.IsNullOrEmpty(Split))
                {
                    return Dorlavex.QueryModels.RestrictionXml.FromXml(Split);
                }

                // Needs Database and its Settings loaded. SingleOrDefault throws if two
                // "DefaultSplit" settings exist.
                var setting = this.Database.Settings.SingleOrDefault(s => s.Name == "DefaultSplit");

                if (setting != null && !string.IsNullOrEmpty(setting.Value))
                {
                    return Dorlavex.QueryModels.RestrictionXml.FromXml(setting.Value);
                }

                return null;
            }
            set
            {
                // Setting null clears Split, so later reads fall back to the database default.
                Split = value != null ? value.ToString() : null;
            }
        }

        //Kept for backwards compibility, can be removed after our RebateDB updates
        [JsonIgnore]
        public string RestrictionXml
        {
            get
            {
                return Split;
            }
            set
            {
                Split = value;
            }
        }

        //Kept for backwards compibility, can be removed after our RebateDB updates
        [JsonIgnore]
        public string SubDatabaseName
        {
            get { return this.SubDatabase; }
            set { this.SubDatabase = value; }
        }

        /// <summary>
        /// Gets the default query that the user should run. This will return a cached object where possible, and should not be modified by the caller.
        /// </summary>
        public QueryXml GetDefaultQuery(Dorlavex.Database.Metadata.DatabaseMetadata databaseMetadata, UserDatabaseMetadata userDatabaseMetadata)
        {
            // The returned query may be shared from a cache, so callers should copy it before
            // changing it.
            return GenerateDefaultQuery.ForDorlavexUserDatabase(this, databaseMetadata, userDatabaseMetadata);
        }
    }
}
