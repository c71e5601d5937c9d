/*
 * Entity Framework code-first model of the sync database: sources, their items (tables or SQL
 * views in the sync schema), columns, parts, run logs, owners and staging templates, plus the
 * DbContext that maps them. DorlavexSync takes its SQL connection from Web.config, or, when
 * Cloudy.Is holds, from the organisation matched to the request's subdomain. Instance caches one
 * opened context per HTTP request. Item builds the quoted [sync] names and the T-SQL that creates
 * its view or drops its table or view.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using Autofac;
using Dorlavex.Cloud.Models;
using Dorlavex.Models.Master;
using Shared.Extensions;
using Shared.Web.Extensions;

namespace Dorlavex.Models.Sync
{
    //----------------------------------------------------------------------------------------------
    // Column
    //----------------------------------------------------------------------------------------------
    public class Column
    {
        /// <summary>
        /// ItemID is the foreign key to Item. Sequence is ignored by the mapping, so a value set on
        /// it is lost once the row is reloaded.
        /// </summary>
        public int ID { get; set; }
        public int ItemID { get; set; }
        public int Sequence { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }

        public virtual Item Item { get; set; }
    }

    // Item
    public class Item
    {
        /// <summary>
        /// Log type that CreateView passes to LogException when creating the view fails.
        /// </summary>
        const string SYNC_VIEW_CREATION_ERROR_LOG_TYPE = "Sync View Creation";

        /// <summary>
        /// Initialises the navigation collections so that adding children to an Item built with new
        /// does not hit null.
        /// </summary>
        public Item()
        {
            Columns = new HashSet<Column>();
            ItemLogs = new HashSet<ItemLog>();
            Parts = new HashSet<Part>();
        }

        public int ID { get; set; }

        public int SourceID { get; set; }

        public string Name { get; set; }

        public string SQL { get; set; }

        public bool LooksLikeBudgetData { get; set; }

        public string Status { get; set; }

        public string SnapshotPeriod { get; set; }

        public string IncrementalDataColumnNames { get; set; }
        public string IncrementalProcessType { get; set; }

        public string Type { get; set; }
        public string ClientMetadata { get; set; }

        public string SnapshotTimezone { get; set; }

        public int? SnapshotRetentionDays { get; set; }
        public long? CurrentPartsVersion { get; set; }
        public virtual Source Source { get; set; }
        public virtual ICollection<Column> Columns { get; set; }
        public virtual ICollection<ItemLog> ItemLogs { get; set; }
        public virtual ICollection<Part> Parts { get; set; }
        /// <summary>
        /// SqlCommandBuilder.QuoteIdentifier wraps TableName in brackets and doubles any ']'; e.g.
        /// Source "Sales" and Name "Orders" give "[Sales_Orders]".
        /// </summary>
        public string EscapedTableName => new SqlCommandBuilder().QuoteIdentifier(TableName);
        /// <summary>
        /// Schema-qualified form, e.g. "[sync].[Sales_Orders]", used by CreateView.
        /// </summary>
        public string QualifiedTableName => $"[sync].{EscapedTableName}";

        /// <summary>
        /// Non-blank SQL marks the item as a view; otherwise it is a table. This is the default
        /// object type for GetSyncObjectDeletionSQL.
        /// </summary>
        public bool IsView => !string.IsNullOrWhiteSpace(SQL);

        /// <summary>
        /// Reads Source.Name, so it throws NullReferenceException when Source is null. The result
        /// is unquoted; sys.objects lookups use this form.
        /// </summary>
        public string TableName { get { return Source.Name + "_" + Name; } }

        /// <summary>
        /// Runs "create view [sync].&lt;name&gt; as &lt;SQL&gt;" on syncDatabase after
        /// appContext.Master has replaced the placeholders in SQL. SQL Server rejects the statement
        /// if an object with that name already exists.
        /// </summary>
        public void CreateView(System.Data.Entity.Database syncDatabase, DorlavexMaster masterContext, AppContext appContext)
        {
            try
            {
                // Create the view.
                var createView = "create view " + QualifiedTableName + " as " + appContext.Master.SubstitutePlaceholderString(SQL);
                syncDatabase.ExecuteSqlCommand(createView);
            }
            catch (Exception e)
            {
                // Logs under the master user's name when a master context is given, then rethrows
                // the original exception with its stack trace. With no master context nothing is
                // logged.
                masterContext?.LogException(masterContext?.User?.Name, SYNC_VIEW_CREATION_ERROR_LOG_TYPE, e);
                throw;
            }
        }

        /// <summary>
        /// Drops the item's object from the sync schema over the given connection. It does nothing
        /// when Source is null, because TableName needs Source. The object type comes from what the
        /// database holds, not from IsView.
        /// </summary>
        public void DeleteSyncObject(SqlConnection sqlConnection)
        {
            if (Source == null)
                return;
            try
            {
                // Passing a SqlConnection selects the private overload, which queries sys.objects
                // before building the SQL.
                sqlConnection.Run(GetSyncObjectDeletionSQL(sqlConnection));
            }
            catch (Exception e)
            {
                // Wraps any failure in a plain Exception whose message carries the quoted name and
                // the full text of the original exception.
                throw new Exception($"Unable to drop database table {EscapedTableName}. {e}");
            }
        }

        /// <summary>
        /// Builds a guarded DROP. objectType defaults from IsView, and the drop runs only when
        /// object_id finds the object. Single quotes are doubled inside the string literal; e.g.
        /// TableName "A_B'C" gives the literal '[sync].[A_B''C]'.
        /// </summary>
        public string GetSyncObjectDeletionSQL(string objectType = null)
        {
            if (objectType == null)
                objectType = IsView ? "view" : "table";
            return $@"
                    if object_id('[sync].{EscapedTableName.Replace("'", "''")}') is not null
                        begin
                            drop {objectType} [sync].{EscapedTableName}
                        end";
        }

        /// <summary>
        /// Chooses "view" when a view named TableName exists and "table" otherwise, so the
        /// statement matches the object actually present even if the SQL field says otherwise.
        /// </summary>
        private string GetSyncObjectDeletionSQL(SqlConnection sqlConnection)
        {
            var objectType = IsSyncSplitView(sqlConnection) ? "view" : "table";
            return GetSyncObjectDeletionSQL(objectType);
        }

        private bool IsSyncSplitView(SqlConnection sqlConnection)
        {
            // Casting the count to bit turns one or more matches into true. The name is passed as
            // a parameter, and the filter is on name and type only, not schema.
            string viewNameExistenceQuerySql = "select cast(count(*) as bit) from sys.objects where name = @name and type = 'V'";
            return sqlConnection.Boolean(viewNameExistenceQuerySql, new SqlParameter("@name", TableName));
        }
    }

    // ItemLog
    public class ItemLog
    {
        /// <summary>
        /// One item's entry in a sync run. SourceLogID links it to the run's SourceLog. EndDate,
        /// the counts and PartsVersion are nullable.
        /// </summary>
        public int ID { get; set; }
        public int SourceLogID { get; set; }
        public int ItemID { get; set; }
        public string Status { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Message { get; set; }
        public int? WarningCount { get; set; }
        public int? ColumnCount { get; set; }
        public int? RowCount { get; set; }
        public long? PartsVersion { get; set; }
        public virtual Item Item { get; set; }
        public virtual SourceLog SourceLog { get; set; }
    }

    // Part
    public class Part
    {
        /// <summary>
        /// A numbered part of an item. Each of the four LatestSync flags is nullable, so it can be
        /// unset as well as true or false.
        /// </summary>
        public int ID { get; set; }
        public int ItemID { get; set; }
        public int Index { get; set; }
        public bool? LatestSyncNew { get; set; }
        public bool? LatestSyncPatched { get; set; }
        public bool? LatestSyncReplaced { get; set; }
        public bool? LatestSyncPatchFailed { get; set; }
        public virtual Item Item { get; set; }
    }

    // DorlavexSync
    public class DorlavexSync : DbContext
    {
        static DorlavexSync()
        {
            // The tables come from the sync database script, never from Entity Framework.
            System.Data.Entity.Database.SetInitializer<DorlavexSync>(null);
        }

        /// <summary>
        /// Uses the DorlavexSync connection string from Web.config, or "name=DorlavexSync" when
        /// that entry is absent. Either value goes through the string constructor.
        /// </summary>
        public DorlavexSync()
            : this(WebConfigurationManager.ConnectionStrings["DorlavexSync"]?.ConnectionString ?? "name=DorlavexSync")
        {
        }

        /// <summary>
        /// The code-first mapping onto the sync tables, the same tables and columns as 033's SyncEntities (the sync
        /// database script follows that model). Column.Sequence and Source.Title are no columns of theirs.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Each ToTable places the entity in a table of the same name in the sync schema,
            // instead of EF's default pluralised dbo table.
            modelBuilder.Entity<Column>().ToTable("Column", "sync").Ignore(c => c.Sequence);
            modelBuilder.Entity<Item>().ToTable("Item", "sync");
            modelBuilder.Entity<ItemLog>().ToTable("ItemLog", "sync");
            modelBuilder.Entity<Part>().ToTable("Part", "sync");
            modelBuilder.Entity<Source>().ToTable("Source", "sync").Ignore(s => s.Title);
            modelBuilder.Entity<SourceLog>().ToTable("SourceLog", "sync");
            // SourceOwner has no ID, so its key is the pair (SourceID, OwnerID), and a given owner
            // appears once per source.
            modelBuilder.Entity<SourceOwner>().ToTable("SourceOwner", "sync").HasKey(o => new { o.SourceID, o.OwnerID });
            modelBuilder.Entity<StagingItemTemplate>().ToTable("StagingItemTemplate", "sync");
            modelBuilder.Entity<SyncScript>().ToTable("SyncScript", "sync");
            modelBuilder.Entity<SyncScriptLog>().ToTable("SyncScriptLog", "sync");

            // Maps ClientVersion as non-Unicode (varchar) rather than nvarchar.
            modelBuilder.Entity<SourceLog>().Property(l => l.ClientVersion).IsUnicode(false);
            // Deleting a SourceLog does not cascade to its required ItemLogs, so those rows have
            // to be removed before the SourceLog.
            modelBuilder.Entity<SourceLog>().HasMany(l => l.ItemLogs).WithRequired(l => l.SourceLog).WillCascadeOnDelete(false);
            // Names ScriptID as the foreign key, since EF would not infer that name from the
            // SyncScript navigation.
            modelBuilder.Entity<SyncScript>().HasMany(s => s.StagingItemTemplate).WithRequired(t => t.SyncScript).HasForeignKey(t => t.ScriptID);
        }

        /// <summary>
        /// StagingItemTemplate is mapped but has no set here; its rows are reached through
        /// SyncScript.StagingItemTemplate.
        /// </summary>
        public virtual DbSet<Item> Items { get; set; }
        public virtual DbSet<Source> Sources { get; set; }
        public virtual DbSet<Column> Columns { get; set; }
        public virtual DbSet<ItemLog> ItemLogs { get; set; }
        public virtual DbSet<SourceLog> SourceLogs { get; set; }
        public virtual DbSet<SyncScript> SyncScripts { get; set; }
        public virtual DbSet<SyncScriptLog> SyncScriptLogs { get; set; }
        public virtual DbSet<Part> Parts { get; set; }
        public virtual DbSet<SourceOwner> SourceOwners { get; set; }

        /// <summary>
        /// Takes either the entity connection string Web.config holds (metadata=...;provider connection string=...) or a
        /// plain SQL connection string; the model is code-first, so only the provider connection string is used.
        /// </summary>
        public DorlavexSync(string connectionString)
            : base(Dorlavex.Master.Entities.MasterEntities.ProviderConnectionString(connectionString))
        {
        }

        //--- Static ---
        private static EntityConnectionStringBuilder EntityConnectionString()
        {
            // Parses Web.config's DorlavexSync entry as an entity connection string with metadata,
            // provider and provider connection string parts.
            return new EntityConnectionStringBuilder(WebConfigurationManager.ConnectionStrings["DorlavexSync"].ConnectionString);
        }

        /// <summary>
        /// Keeps the Web.config entity string but replaces its provider part with the connection
        /// SqlConnectionString chooses. In Cloudy mode this points it at the organisation's
        /// database.
        /// </summary>
        public EntityConnectionStringBuilder GetEntityConnectionString()
        {
            var entityConnectionString = EntityConnectionString();
            entityConnectionString.ProviderConnectionString = SqlConnectionString().ToString();
            return entityConnectionString;
        }

        /// <summary>
        /// Returns a new connection that is not yet open. The caller opens and disposes it.
        /// </summary>
        public static SqlConnection SqlConnection()
        {
            return new SqlConnection(SqlConnectionString().ToString());
        }

        /// <summary>
        /// Without Cloudy mode, or for the subdomain "localhost" in any letter case, uses the
        /// provider part of Web.config's entry. Otherwise it uses the organisation found for the
        /// request subdomain, read through HttpContext.Current, and throws when no organisation is
        /// found.
        /// </summary>
        public static SqlConnectionStringBuilder SqlConnectionString()
        {
            if (Cloudy.Is)
            {
                var subdomain = new HttpContextWrapper(System.Web.HttpContext.Current).Subdomain();
                if (subdomain.ToLower() == "localhost")
                {
                    var entityConnectionString = EntityConnectionString();
                    return new SqlConnectionStringBuilder(entityConnectionString.ProviderConnectionString);
                }
                else
                {
                    var org = Cloudy.GetOrganisation(subdomain, true);
                    if (org == null)
                        throw new Exception("No organisation for subdomain.");
                    return new SqlConnectionStringBuilder(org.SyncConnectionString);
                }
            }
            else
            {
                var entityConnectionString = EntityConnectionString();
                return new SqlConnectionStringBuilder(entityConnectionString.ProviderConnectionString);
            }
        }

        public static DorlavexSync Instance()
        {
            // Wraps HttpContext.Current, so the cache used is that of the request being served.
            return Instance(new HttpContextWrapper(System.Web.HttpContext.Current));
        }
        /// <summary>
        /// Returns the one context cached in Items["DorlavexSync"] for this request, creating it
        /// and opening its connection on first call. Later calls in the same request get the same
        /// instance. For a non-localhost subdomain in Cloudy mode, the organisation's sync
        /// connection replaces the provider part of the Web.config string. When that organisation
        /// has no sync database, null is returned without caching, so each such call repeats the
        /// lookup.
        /// </summary>
        public static DorlavexSync Instance(HttpContextBase httpContext)
        {
            if (!httpContext.Items.Contains("DorlavexSync"))
            {
                DorlavexSync dorlavexSync;
                if (Cloudy.Is)
                {
                    var subdomain = httpContext.Subdomain();
                    if (subdomain == "localhost")
                    {
                        dorlavexSync = new DorlavexSync();
                    }
                    else
                    {
                        var entityConnectionString = EntityConnectionString();
                        var org = Cloudy.GetOrganisation(subdomain, true);
                        if (string.IsNullOrEmpty(org.SyncDatabase))
                            return null;
                        entityConnectionString.ProviderConnectionString = org.SyncConnectionString;
                        dorlavexSync = new DorlavexSync(entityConnectionString.ToString());
                    }
                }
                else
                {
                    dorlavexSync = new DorlavexSync();
                }

                // Opened before caching, so every caller receives a context whose connection is
                // already open.
                dorlavexSync.Database.Connection.Open();
                httpContext.Items["DorlavexSync"] = dorlavexSync;
            }
            return (DorlavexSync)httpContext.Items["DorlavexSync"];
        }
    }

    /// <summary>
    /// Root of the sync model: items, logs, scripts and owners refer to ID through their SourceID,
    /// and Item.TableName prefixes each item's name with Name.
    /// </summary>
    public class Source : Dorlavex.Sync.CrossRuntime.ISource
    {
        /// <summary>
        /// String values for Source.Status.
        /// </summary>
        public static class SourceStatus
        {
            public const string AVAILABLE = "Available";

            public const string FAILED = "Failed";

            public const string SYNCING = "Syncing";
        }

        /// <summary>
        /// Initialises the collections so a new Source can take children without null checks.
        /// </summary>
        public Source()
        {
            Items = new HashSet<Item>();
            SourceLogs = new HashSet<SourceLog>();
            SyncScripts = new HashSet<SyncScript>();
            SourceOwners = new HashSet<SourceOwner>();
        }

        public int ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// A personal source is one whose name starts with "User_" (ordinal, case-sensitive), as on
        /// the sync entities.
        /// </summary>
        public bool IsAPersonalSource() => !String.IsNullOrEmpty(Name) && Name.StartsWith("User_");

        public DateTime? LastUpdated { get; set; }

        public string Status { get; set; }

        public string Notes { get; set; }

        public string Type { get; set; }

        public bool IsLocked { get; set; }

        public string SourceHash { get; set; }
        public bool IsSuspended { get; set; }

        public string SyncInitiatedBy { get; set; }

        public virtual ICollection<Item> Items { get; set; }
        public virtual ICollection<SourceLog> SourceLogs { get; set; }
        public virtual ICollection<SyncScript> SyncScripts { get; set; }
        public virtual ICollection<SourceOwner> SourceOwners { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// Finds master solutions linked to this source through SolutionSources rows whose SourceID
        /// equals ID. The query is only built here and runs when the result is enumerated, so
        /// masterContext must still be usable then. A source with no links gives an empty sequence.
        /// </summary>
        public IEnumerable<Dorlavex.Models.Master.Solution> GetLinkedSolutions(DorlavexMaster masterContext)
        {
            var linkedSolutionIds = masterContext.SolutionSources.Where(ss => ss.SourceID == ID).Select(ssi => ssi.SolutionID);
            var solutions = masterContext.Solutions.Where(s => linkedSolutionIds.Contains(s.ID));
            return solutions;
        }
    }

    /// <summary>
    /// One sync run of a source. Its ItemLogs are not removed with it when it is deleted.
    /// </summary>
    public class SourceLog
    {
        public SourceLog()
        {
            ItemLogs = new HashSet<ItemLog>();
        }

        public int ID { get; set; }
        public int UserID { get; set; }
        public int SourceID { get; set; }
        public string Status { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Message { get; set; }
        public int? WarningCount { get; set; }
        public string ClientName { get; set; }
        public string ClientVersion { get; set; }
        public string ClientHostname { get; set; }
        public string SyncFileKey { get; set; }
        public virtual ICollection<ItemLog> ItemLogs { get; set; }
        public virtual Source Source { get; set; }
    }

    /// <summary>
    /// Links a source to an owner ID. With the composite key there is no separate ID.
    /// </summary>
    public class SourceOwner
    {
        public int SourceID { get; set; }

        public int OwnerID { get; set; }

        public virtual Source Source { get; set; }
    }

    /// <summary>
    /// Staging item settings for a sync script: target source and item names plus snapshot and
    /// incremental options. ScriptID is its foreign key to SyncScript.
    /// </summary>
    public class StagingItemTemplate
    {
        public int ID { get; set; }

        public int ScriptID { get; set; }

        public string TargetSourceName { get; set; }

        public string TargetItemName { get; set; }

        public string SnapshotPeriod { get; set; }

        public string IncrementalProcessType { get; set; }

        public string HwmColumn { get; set; }

        public string IncrementalDataColumnNamesJSON { get; set; }
        public string SnapshotTimezone { get; set; }

        public int? SnapshotRetentionDays { get; set; }
        public virtual SyncScript SyncScript { get; set; }
    }
}
