using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Text.RegularExpressions;
using Dorlavex.Rebates.Entities;
using Xunit;

namespace Dorlavex.Tests.Rebates
{
    /// <summary>
    /// The code-first model of the rebate entities against the rebates database create script: every
    /// table and column the model reads must be created by the script.
    /// </summary>
    public class RebatesSchemaTests
    {
        // Read as the rebates database build reads it: the script embedded in 028 behind its Sql resource class.
        private static string CreateScript() => Dorlavex.Rebates.Data.Sql.DorlavexRebates;

        [Fact]
        public void Every_table_and_column_of_the_model_is_created_by_the_script()
        {
            var builder = new DbModelBuilder();
            builder.Entity<RBTCalculation>();
            builder.Entity<RBTAuditLog>();
            RebatesEntitiesModel.Configure(builder);
            var model = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008"));
            var script = CreateScript();

            var tables = model.StoreModel.Container.EntitySets.ToList();
            Assert.Contains(tables, t => t.Table == "RBTMasterHeader");
            Assert.Contains(tables, t => t.Table == "RBTPostedTransactions");
            Assert.Contains(tables, t => t.Table == "RBTMasterHeaderGroup");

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
