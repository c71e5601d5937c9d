/*
 * Reads the master database creation script from the Master assembly's SQL resources and checks it
 * by text matching: CreateTable cuts out the body of one create table statement, and the tests
 * look inside it for the columns the plain SQL reads and for defaults that let a bare insert
 * succeed. Matching is case-sensitive and expects the script's lower-case keywords.
 */
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace Dorlavex.Tests.Master
{
    /// <summary>
    /// The master database script (Sql.resx, DorlavexMaster) against the plain SQL that 041 runs over the master database
    /// without Entity Framework.
    /// </summary>
    public class MasterDatabaseScriptTests
    {
        /// <summary>
        /// DefinedPeriod serves only to locate the assembly that embeds the resource.
        /// </summary>
        private static readonly string Script = new ResourceManager("Dorlavex.Master.Sql.Sql", typeof(Dorlavex.Master.Entities.DefinedPeriod).Assembly)
            .GetString("DorlavexMaster");

        private static string CreateTable(string table)
        {
            // Singleline lets the lazy group span lines and stop at the first line that begins
            // with ');'; the table name goes into the pattern unescaped.
            var match = Regex.Match(Script, @"create table \[dbo\]\.\[" + table + @"\] \((.*?)\n\);", RegexOptions.Singleline);
            Assert.True(match.Success, "no create table for " + table);
            return match.Groups[1].Value;
        }

        [Theory]
        [InlineData("Setting", "Name,Value")]
        [InlineData("Session", "SessionEnd")]
        [InlineData("Databases", "ID,LastAccessed,BuildSchedule")]
        [InlineData("Users", "ID,ProfilePicture")]
        [InlineData("WidgetValueCache", "UserID,WidgetID,Payload,Moment")]
        [InlineData("LogRecent", "EntityID,EntityType,LastOpened")]
        [InlineData("LogBuild", "StartTime,EndTime,Time,DatabaseID,Database,MinDate,MaxDate,TransactionCount,StreamCount,DimensionCount,Error,VersionID,Size,FirstStreamMaxDate,DatabaseType,IndexType,TriggerBuildFlags,Status,TopLevelDimensionCount,DimensionLoadTimeSeconds,StreamLoadTimeSeconds,SummarisationTimeSeconds,TotalBuildTimeSeconds,BuildRequestType,BuildViewsStrategy")]
        public void Creates_the_columns_the_plain_SQL_uses(string table, string columns)
        {
            var definition = CreateTable(table);

            Assert.All(columns.Split(','), column => Assert.Contains("[" + column + "]", definition));
        }

        [Fact]
        public void A_setting_inserted_with_only_name_and_value_gets_every_other_required_column_by_default()
        {
            // A line that is not null with neither a default nor identity would have to be named
            // in every insert, so only Name and Value may be required.
            var requiredWithoutDefault = CreateTable("Setting").Split('\n')
                .Where(line => line.Contains(" not null") && !line.Contains(" default ") && !line.Contains(" identity"))
                .Where(line => !line.Contains("[Name]") && !line.Contains("[Value]"));

            Assert.Empty(requiredWithoutDefault);
        }

        [Fact]
        public void Holds_the_default_superuser_password_once_for_the_installer_to_replace()
        {
            // Regex.Escape is needed because '+' is a pattern metacharacter; exactly one match is
            // required.
            Assert.Single(Regex.Matches(Script, Regex.Escape("'dorlavex' + 'iodised'")).Cast<Match>());
            Assert.Contains("CREATE DATABASE [DorlavexMaster]", Script);
        }
    }
}
