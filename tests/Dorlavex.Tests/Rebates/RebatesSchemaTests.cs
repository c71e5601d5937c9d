using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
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
        private static string CreateScript()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "028_DorlavexRebatesData")))
            {
                dir = dir.Parent;
            }
            return File.ReadAllText(Path.Combine(dir!.FullName, "028_DorlavexRebatesData", "src", "Sql", "DorlavexRebates.sql"));
        }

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
