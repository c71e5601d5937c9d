/*
 * Runs the internal create-database step through reflection against two recording connections, one
 * answering server queries and one receiving the build. It then compares the base script with the
 * SQL that follows it. Every table named in an ALTER TABLE command must have a create table block
 * in the script, and every column the build-log destination inserts must appear in the script's
 * Log table. Both checks read the script as text, so they depend on its "create table [dbo].[Name]
 * (" layout with ");" on a line of its own.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DatabaseBuild.PhysicalDatabase;
using Dorlavex.Master.Models;
using Dorlavex.Tests.Database;
using Shared.GuidProvider;
using Shared.Sql.Connection;
using Xunit;

namespace Dorlavex.Tests.Master.DatabaseBuild
{
    /// <summary>
    /// The build's first step against recording connections: the base script it runs (Sql.Database) creates every
    /// table the step then alters and the columns the build log writes.
    /// </summary>
    public class CreateDatabaseStepTests
    {
        /// <summary>
        /// Two rows shaped like a file listing for the Sync database, one ROWS file and one LOG
        /// file, returned whenever the step asks for a DataTable.
        /// </summary>
        private static DataTable SyncFiles()
        {
            var table = new DataTable();
            foreach (var column in new[] { "name", "physical_name", "type_desc" }) table.Columns.Add(column, typeof(string));
            foreach (var column in new[] { "size", "max_size" }) table.Columns.Add(column, typeof(long));
            table.Rows.Add("Sync", "/var/opt/mssql/data/Sync.mdf", "ROWS", 1024L, 0L);
            table.Rows.Add("Sync_log", "/var/opt/mssql/data/Sync_log.ldf", "LOG", 1024L, 0L);
            return table;
        }

        private static string CreateTable(string script, string table)
        {
            // The lazy group with Singleline stops at the first newline followed by ");", so it
            // captures only this table's column lines. A table whose closing ");" shares a line
            // with its last column is not matched.
            var match = Regex.Match(script, @"create table \[dbo\]\.\[" + table + @"\] \((.*?)\n\);", RegexOptions.Singleline);
            Assert.True(match.Success, "no create table for " + table);
            return match.Groups[1].Value;
        }

        [Fact]
        public void The_base_script_creates_the_tables_the_step_alters_and_the_log_columns()
        {
            // Answers are chosen by method name: no database exists yet, the platform is Linux,
            // the database name is Sync, DataTable gets the file listing, and anything else gets
            // 0.
            var server = new FakeSqlConnection
            {
                Answer = (m, a) => m == "DatabaseExists" ? false : m == "GetSQLServerHostPlatform" ? "Linux" : m == "get_DatabaseName" ? "Sync" : m == "DataTable" ? SyncFiles() : (object)0
            };
            // The build connection answers 0 to commands and null to everything else, including
            // ExecuteScript, whose text is still recorded.
            var build = new FakeSqlConnection { Answer = (m, a) => m == "ExecuteSqlCommand" ? 0 : (object)null };
#pragma warning disable CS0618 // the features are set here as the build's settings would set them
            var features = new DatabaseFeatures { EnableDatabaseClusteredIndexing = true };
#pragma warning restore CS0618
            var settings = AutoFake.Of<IPhysicalDatabaseSettings>();
            // IDatabaseBuilder is looked up by name in the assembly holding LogEntry. Passing true
            // makes a renamed type throw at once instead of returning null.
            var builder = new AutoFake(typeof(LogEntry).Assembly.GetType("Dorlavex.Master.Helpers.DatabaseBuild.IDatabaseBuilder", true))
                .On("get_SyncDbConnection", _ => server.Connection).On("get_MasterDbConnection", _ => server.Connection)
                .On("get_BuildDbConnection", _ => build.Connection).On("get_BuildDatabaseName", _ => "Sales_Build")
                .On("get_LiveDatabaseName", _ => "Sales").On("get_DatabaseFeatures", _ => features)
                .On("get_PhysicalDatabaseSettings", _ => settings.Object);
            // NonPublic binding reaches a non-public constructor; the arguments are the builder, a
            // GUID provider, a zero TimeSpan and two nulls.
            var step = Activator.CreateInstance(typeof(LogEntry).Assembly.GetType("Dorlavex.Master.Helpers.DatabaseBuild.Steps.CreateDatabaseStep", true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { builder.Object, AutoFake.Of<IGuidProvider>().Object, TimeSpan.Zero, null, null }, null);

            step.GetType().GetMethod("Execute").Invoke(step, null);

            // Assert.Single also requires exactly one ExecuteScript call, the base script.
            var script = Assert.Single(build.Calls, c => c.Method == "ExecuteScript").Sql;
            // Takes the name from each "ALTER TABLE [Name]" command and skips commands without
            // one. Distinct checks a table that is altered several times only once.
            var altered = build.Calls.Where(c => c.Method == "ExecuteSqlCommand")
                .Select(c => Regex.Match(c.Sql, @"ALTER TABLE \[(\w+)\]")).Where(m => m.Success).Select(m => m.Groups[1].Value).Distinct().ToList();
            // Requiring this table guards against an empty list, which would let the next check
            // pass with nothing to test.
            Assert.Contains("AdditionalDimensionsForCustomStatements", altered);
            // CreateTable asserts on a failed match, so any altered table without a create block
            // fails the test.
            Assert.All(altered, table => CreateTable(script, table));

            var log = new FakeSqlConnection { Answer = (m, a) => 0 };
            var destination = Activator.CreateInstance(typeof(LogEntry).Assembly.GetType("Dorlavex.Master.Helpers.DatabaseBuild.BuildLogDestination", true), (IWrappedDBConnection)log.Connection);
            destination.GetType().GetMethod("Save").Invoke(destination, new object[] { new LogEntry("INFO", "Options", "Search database: True") });
            // Single requires that Save issued exactly one statement; the group captures its bare
            // column list.
            var insert = Regex.Match(log.Calls.Single().Sql, @"insert into \[Log\] \(([^)]*)\)");
            // Each listed name is trimmed and bracketed before searching the Log block. For
            // example, " Detail" becomes "[Detail]", which must appear among Log's columns.
            Assert.All(insert.Groups[1].Value.Split(','), column => Assert.Contains("[" + column.Trim() + "]", CreateTable(script, "Log")));
        }
    }
}
