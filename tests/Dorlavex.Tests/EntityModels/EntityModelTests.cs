/*
 * Checks each EF6 code-first context without a database server. ModelOf rebuilds a context's model
 * with DbModelBuilder from its DbSet properties and its OnModelCreating, built for the SqlClient
 * provider with a fixed manifest token. ModelContext hosts that compiled model on an unopened
 * SqlConnection, so queries can be turned into SQL text without running. The theory generates the
 * mapping views and checks the table each query reads. The other tests compare column store types
 * between contexts and against the columns parsed out of the master SQL script resource.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using Dorlavex.Models.Master;
using Dorlavex.Models.Sync;
using Xunit;

namespace Dorlavex.Tests.EntityModels
{
    /// <summary>
    /// Every Entity Framework context builds its code-first model with no database (the provider manifest token given),
    /// and a query through that model names the tables the database scripts create.
    /// </summary>
    public class EntityModelTests
    {
        /// <summary>
        /// A plain SQL Server connection string, for the contexts built straight from one rather
        /// than from an entity connection string.
        /// </summary>
        private const string Sql = "Data Source=127.0.0.1;Initial Catalog=Dorlavex;Integrated Security=True";

        // The form Web.config gives 013's contexts.
        private static string EntityForm(string database) =>
            "metadata=res://*/;provider=System.Data.SqlClient;provider connection string=\"Data Source=127.0.0.1;Initial Catalog=" + database + ";Integrated Security=True\"";

        // As DbContext builds its model: the entity types of its DbSet properties, then its own OnModelCreating.
        private static DbModel ModelOf(DbContext context)
        {
            // Each public DbSet<T> property registers T; properties of any other type are ignored.
            var builder = new DbModelBuilder();
            foreach (var set in context.GetType().GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
                builder.RegisterEntityType(set.PropertyType.GetGenericArguments()[0]);
            // OnModelCreating is protected, so it is invoked through reflection on DbContext's
            // declaration, which still dispatches to the context's override.
            typeof(DbContext).GetMethod("OnModelCreating", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(context, new object[] { builder });
            // Giving the provider and the manifest token "2008" lets Build produce the store model
            // without connecting to ask the server.
            return builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008"));
        }

        private class ModelContext : DbContext
        {
            /// <summary>
            /// A null initializer stops EF from trying to create or check a database for this
            /// context type.
            /// </summary>
            static ModelContext() { System.Data.Entity.Database.SetInitializer<ModelContext>(null); }

            /// <summary>
            /// The compiled model replaces any model the context would build itself. The true flag
            /// makes this context own and dispose the connection, which is never opened because the
            /// tests only generate SQL.
            /// </summary>
            public ModelContext(DbContext context) : base(new SqlConnection(), ModelOf(context).Compile(), true) { }
        }

        /// <summary>
        /// Each row is a context factory, an entity type mapped by that context, and the
        /// schema-qualified table expected after FROM. Factories let each theory case create and
        /// dispose its own context.
        /// </summary>
        public static IEnumerable<object[]> Contexts() => new[]
        {
            new object[] { (Func<DbContext>)(() => new DorlavexMaster(EntityForm("DorlavexMaster"))), typeof(Setting), "[dbo].[Setting]" },
            new object[] { (Func<DbContext>)(() => new DorlavexSync(EntityForm("DorlavexSync"))), typeof(Item), "[sync].[Item]" },
            new object[] { (Func<DbContext>)(() => new Dorlavex.Models.CRM.DorlavexCRM(Sql)), typeof(Dorlavex.CRM.Entities.EFContact), "[dbo].[Contact]" },
            new object[] { (Func<DbContext>)(() => new Dorlavex.Cloud.Entities.CloudEntities(EntityForm("DorlavexCloud"), null)), typeof(Dorlavex.Cloud.Entities.Organisation), "[dbo].[Organisation]" },
            new object[] { (Func<DbContext>)(() => new Dorlavex.FS.Entities.FSEntities(Sql)), typeof(Dorlavex.FS.Entities.EFStatement), "[fs].[Statement]" },
            new object[] { (Func<DbContext>)(() => new Dorlavex.Sync.Entities.SyncEntities(Sql)), typeof(Dorlavex.Sync.Entities.EFItem), "[sync].[Item]" },
            new object[] { (Func<DbContext>)(() => new Dorlavex.CRM.Entities.CRMEntities(EntityForm("DorlavexCRM"))), typeof(Dorlavex.CRM.Entities.EFContact), "[dbo].[Contact]" },
            new object[] { (Func<DbContext>)(() => new Dorlavex.Master.Entities.MasterEntities(EntityForm("DorlavexMaster"))), typeof(Dorlavex.Master.Entities.EFUser), "[dbo].[Users]" },
            new object[] { (Func<DbContext>)(() => new Dorlavex.Rebates.Entities.RebatesEntities(EntityForm("DorlavexRebates"), null)), typeof(Dorlavex.Rebates.Entities.RBTMasterHeader), "[dbo].[RBTMasterHeader]" },
        };

        [Theory]
        [MemberData(nameof(Contexts))]
        public void Each_context_builds_its_model_without_a_database_and_queries_its_table(Func<DbContext> create, Type entity, string table)
        {
            using var context = create();
            using var model = new ModelContext(context);

            // The conceptual-to-store mapping collection; GenerateViews checks the mapping and
            // adds any problems to the list instead of throwing.
            var mapping = (StorageMappingItemCollection)((IObjectContextAdapter)model).ObjectContext.MetadataWorkspace.GetItemCollection(DataSpace.CSSpace);
            var errors = new List<EdmSchemaError>();
            mapping.GenerateViews(errors);

            Assert.Empty(errors);
            // ToString on an EF6 set gives its SQL without executing it, so an entity mapped to
            // the wrong table shows up here.
            Assert.Contains("FROM " + table, model.Set(entity).ToString());
            // Whichever connection-string form the factory passed, the context must end up with a
            // SqlConnection.
            Assert.IsType<SqlConnection>(context.Database.Connection);
        }

        // Each stored column as schema.table.column (SQL Server names ignore case) with its store type, of any length.
        private static Dictionary<string, string> Columns(DbContext context) =>
            ModelOf(context).StoreModel.Container.EntitySets
                .SelectMany(s => s.ElementType.Properties.Select(c => new { Key = (s.Schema + "." + s.Table + "." + c.Name).ToLowerInvariant(), c.TypeName }))
                .ToDictionary(c => c.Key, c => c.TypeName.Replace("(max)", ""));

        /// <summary>
        /// Each column is compared as "key type", so a failure names the column. For example
        /// "dbo.users.username nvarchar" is expected to equal the same key followed by the other
        /// context's type. A key absent from the second dictionary yields "(no such column)".
        /// Columns present only in the second dictionary are not checked.
        /// </summary>
        private static void AssertMapsOnto(Dictionary<string, string> columns, Dictionary<string, string> expected) =>
            Assert.All(columns, c => Assert.Equal(c.Key + " " + c.Value, c.Key + " " + (expected.TryGetValue(c.Key, out var type) ? type : "(no such column)")));

        // Each column the master script (041's Sql.DorlavexMaster) creates, as schema.table.column.
        private static IEnumerable<string> MasterScriptColumns()
        {
            // The script is read as the string resource "DorlavexMaster" from the resource set
            // embedded in MasterEntities' assembly.
            var script = new ResourceManager("Dorlavex.Master.Sql.Sql", typeof(Dorlavex.Master.Entities.MasterEntities).Assembly).GetString("DorlavexMaster");
            // The outer pattern takes each lowercase "create table [schema].[table] (" up to the
            // first line that starts with ");". The inner pattern takes every line in that body
            // that begins with a bracketed name. For example "create table [dbo].[Users] (\n [ID]
            // int,\n [Username] nvarchar(50)\n);" gives dbo.users.id and dbo.users.username.
            // Constraint lines that do not start with "[" are skipped.
            return Regex.Matches(script, @"create table \[(\w+)\]\.\[(\w+)\] \((.*?)\n\);", RegexOptions.Singleline).Cast<Match>()
                .SelectMany(t => Regex.Matches(t.Groups[3].Value, @"^\s*\[(\w+)\]", RegexOptions.Multiline).Cast<Match>().Select(c => (t.Groups[1].Value + "." + t.Groups[2].Value + "." + c.Groups[1].Value).ToLowerInvariant()));
        }

        [Fact]
        public void DorlavexMaster_maps_the_master_scripts_columns_as_MasterEntities_does()
        {
            using var master = new DorlavexMaster(EntityForm("DorlavexMaster"));

            // The database name comes from the Initial Catalog inside the provider connection
            // string.
            Assert.Equal("DorlavexMaster", master.Database.Connection.Database);
            var columns = Columns(master);
            // Every column DorlavexMaster maps must exist in the script; script columns it does
            // not map are allowed.
            Assert.Empty(columns.Keys.Except(MasterScriptColumns()));
            AssertMapsOnto(columns, Columns(new Dorlavex.Master.Entities.MasterEntities(Sql)));

            using var model = new ModelContext(master);
            // Following OwnedDatabases from a user must produce SQL that reaches both the
            // DatabaseOwner and the Databases tables.
            var sql = model.Set<User>().Where(u => u.Username == "dorlavex").SelectMany(u => u.OwnedDatabases).ToString();
            Assert.Contains("[dbo].[DatabaseOwner]", sql);
            Assert.Contains("[dbo].[Databases]", sql);
        }

        // FSEntities is built on the master connection string (013's RegisterFSEntities, 041's MasterContext) and creates
        // no tables itself: the master script must create its fs schema.
        [Fact]
        public void The_master_script_creates_every_table_and_column_of_FSEntities()
        {
            using var fs = new Dorlavex.FS.Entities.FSEntities(Sql);

            // Every mapped FSEntities column must appear in the master script; extra script
            // columns are allowed.
            Assert.Empty(Columns(fs).Keys.Except(MasterScriptColumns()));
        }

        [Fact]
        public void DorlavexSync_maps_the_sync_tables_and_columns_of_SyncEntities()
        {
            using var sync = new DorlavexSync(EntityForm("DorlavexSync"));

            // Each column DorlavexSync maps must exist in SyncEntities' model with the same store
            // type.
            AssertMapsOnto(Columns(sync), Columns(new Dorlavex.Sync.Entities.SyncEntities(Sql)));
        }
    }
}
