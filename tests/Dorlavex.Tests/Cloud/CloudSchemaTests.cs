using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Dorlavex.Cloud.Entities;
using Xunit;

namespace Dorlavex.Tests.Cloud
{
    /// <summary>
    /// The code-first model of the cloud entities against the cloud database create script: every
    /// table and column the model reads must be created by the script.
    /// </summary>
    public class CloudSchemaTests
    {
        // Read as the cloud's Sql resource class reads it: the DorlavexCloud script of the embedded Dorlavex.Cloud.Sql.Sql resources.
        private static string CreateScript() =>
            new ResourceManager("Dorlavex.Cloud.Sql.Sql", typeof(CloudEntities).Assembly).GetString("DorlavexCloud");

        [Fact]
        public void Every_table_and_column_of_the_model_is_created_by_the_script()
        {
            var builder = new DbModelBuilder();
            foreach (var set in typeof(CloudEntities).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
            {
                typeof(DbModelBuilder).GetMethod(nameof(DbModelBuilder.Entity)).MakeGenericMethod(set.PropertyType.GetGenericArguments()).Invoke(builder, null);
            }
            CloudEntitiesModel.Configure(builder);
            var model = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008"));
            var script = CreateScript();

            var tables = model.StoreModel.Container.EntitySets.ToList();
            Assert.Contains(tables, t => t.Table == "Organisation");
            Assert.Contains(tables, t => t.Table == "UserGroup");
            Assert.Contains(tables, t => t.Table == "Solution");

            foreach (var table in tables)
            {
                var create = Regex.Match(script, @"CREATE TABLE \[dbo\]\.\[" + table.Table + @"\]\s*\((.*?)\);", RegexOptions.Singleline);
                Assert.True(create.Success, "no CREATE TABLE for " + table.Table);
                foreach (var column in table.ElementType.Properties)
                {
                    Assert.True(create.Groups[1].Value.Contains("[" + column.Name + "] "), table.Table + "." + column.Name + " is not created");
                }
            }
        }
    }
}
