/*
 * Builds the entity framework store model from CRMEntities.Map and checks it against the SQL
 * script's text by regular expression. The script is never run, so a table or column that is
 * renamed on only one side fails here.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Text.RegularExpressions;
using Dorlavex.CRM.Entities;
using Xunit;

namespace Dorlavex.Tests.CRM
{
    /// <summary>
    /// The entity model and the database script that CreateOrUpdateCRMDatabase runs must describe
    /// the same tables and columns.
    /// </summary>
    public class CRMDatabaseModelTests
    {
        private static string Script => Dorlavex.CRM.Sql.DorlavexCRM;

        private static string TableDefinition(string table)
        {
            // The lazy group takes everything from the opening parenthesis up to the first ");"
            // that begins a line, so a table whose closing parenthesis is indented or shares a
            // line with its last column is reported as missing.
            var match = Regex.Match(Script, $@"create table \[dbo\]\.\[{Regex.Escape(table)}\]\s*\((.*?)\n\);", RegexOptions.Singleline);
            Assert.True(match.Success, $"The script creates no table [{table}].");
            return match.Groups[1].Value;
        }

        [Fact]
        public void Every_mapped_table_and_column_is_created_by_the_script_with_its_key()
        {
            var builder = new DbModelBuilder();
            CRMEntities.Map(builder);
            var model = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008"));

            var entitySets = model.StoreModel.Container.EntitySets.ToList();
            // A fixed count of 18 tables, so adding or removing a mapped entity means updating
            // this number.
            Assert.Equal(18, entitySets.Count);

            foreach (var set in entitySets)
            {
                var definition = TableDefinition(set.Table);
                foreach (var column in set.ElementType.Properties)
                {
                    // A plain text search for "[Name]" anywhere in the definition, so a name that
                    // only appears inside a constraint would also pass.
                    Assert.True(definition.Contains($"[{column.Name}]"), $"[{set.Table}] has no column [{column.Name}] in the script.");
                }

                // Single() requires exactly one key column per table; a composite key fails here
                // before the pattern is checked.
                var key = set.ElementType.KeyProperties.Single().Name;
                // For a table Account keyed on ID the definition must contain "[ID] int
                // identity(1,1) not null constraint [PK_Account] primary key".
                Assert.Matches($@"\[{key}\] int identity\(1,1\) not null constraint \[PK_{set.Table}\] primary key", definition);
            }
        }

        [Fact]
        public void The_script_can_run_again_on_an_existing_database()
        {
            // Group 1 is the whole line just above each create table and group 2 the bracketed
            // table name, so the guard must sit on the line immediately before the statement.
            var creates = Regex.Matches(Script, @"^(.*)\r?\n\s*create table (\[dbo\]\.\[\w+\])", RegexOptions.Multiline).Cast<Match>().ToList();

            Assert.NotEmpty(creates);
            Assert.All(creates, c => Assert.Contains($"object_id(N'{c.Groups[2].Value}', N'U') is null", c.Groups[1].Value));
            // The script has to select its own database rather than rely on the connection's
            // default.
            Assert.Contains("use [DorlavexCRM];", Script);
        }
    }
}
