/*
 * Checks the DorlavexSync script resource against the sync entity model. The model is built in
 * memory from the context's DbSet properties and its own OnModelCreating. Each mapped table must
 * then have a create table statement in the script that names every mapped column.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Dorlavex.Master;
using SyncModel = Dorlavex.Sync.Entities.SyncEntities;
using Xunit;

namespace Dorlavex.Tests.Installer
{
    /// <summary>
    /// The sync database script that the installer and 014's upgrade run (MasterContext.CreateOrUpdateSyncDatabase)
    /// must create every table and column of 033's entity model.
    /// </summary>
    public class SyncDatabaseScriptTests
    {
        /// <summary>
        /// Each access reads the script afresh from the Dorlavex.Master.Sql.Sql resources in
        /// MasterContext's assembly.
        /// </summary>
        private static string Script => new ResourceManager("Dorlavex.Master.Sql.Sql", typeof(MasterContext).Assembly).GetString("DorlavexSync");

        /// <summary>
        /// Subclassing reaches the protected OnModelCreating, and the connection name passed to the
        /// base is never used because no database is opened.
        /// </summary>
        private class Model : SyncModel
        {
            private Model() : base("unused") { }

            public static DbModel Build()
            {
                var builder = new DbModelBuilder();
                // Registering the entity type of each DbSet<T> property puts every set into the
                // model, not only those reached through configuration.
                foreach (var set in typeof(SyncModel).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
                    builder.RegisterEntityType(set.PropertyType.GetGenericArguments()[0]);
                new Model().OnModelCreating(builder);
                // Building for the SqlClient provider with the "2012" manifest token produces the
                // store model without any connection.
                return builder.Build(new DbProviderInfo("System.Data.SqlClient", "2012"));
            }
        }

        [Fact]
        public void Every_mapped_table_and_column_is_created_by_the_script()
        {
            var entitySets = Model.Build().StoreModel.Container.EntitySets.ToList();
            Assert.Equal(19, entitySets.Count);

            foreach (var set in entitySets)
            {
                // Lazy, single-line matching takes the body from the opening parenthesis to the
                // first line holding only ");", so each column is looked for inside its own table
                // only.
                var match = Regex.Match(Script, $@"create table \[{set.Schema}\]\.\[{Regex.Escape(set.Table)}\] \((.*?)\n\);", RegexOptions.Singleline);
                Assert.True(match.Success, $"The script creates no table [{set.Schema}].[{set.Table}].");
                foreach (var column in set.ElementType.Properties)
                    Assert.Contains($"[{column.Name}]", match.Groups[1].Value);
            }

            // CreateOrUpdateSyncDatabase puts the real name in place of this one.
            Assert.Contains("USE [DorlavexSync];", Script);
        }
    }
}
