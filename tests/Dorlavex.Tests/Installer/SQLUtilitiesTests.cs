/*
 * Tests SQLUtilities' connection strings and its SQL Server version checks. The connection string
 * is parsed back with SqlConnectionStringBuilder, so each setting is compared as a value rather
 * than as text. Version strings in major.minor.build.revision form are classed against the minimum
 * and deprecated major versions.
 */
using System;
using System.Data.SqlClient;
using InstallerLib;
using Xunit;

namespace Dorlavex.Tests.Installer
{
    public class SQLUtilitiesTests
    {
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void GetSqlConnectionString_uses_windows_or_sql_login_and_master_only_when_asked(bool integrated, bool useMaster)
        {
            var details = new SQLUtilities.SQLConnectionDetails
            {
                ServerName = @"127.0.0.1\SQLEXPRESS",
                IsUsingIntegratedSecurity = integrated,
                Username = "installer",
                Password = "p;w'd"
            };

            // Parsing back proves that a password containing ";" and "'" survives as one value.
            // With integrated security no user or password is set, and the master catalog appears
            // only when useMaster is true.
            var builder = new SqlConnectionStringBuilder(SQLUtilities.GetSqlConnectionString(details, useMaster));

            Assert.Equal(@"127.0.0.1\SQLEXPRESS", builder.DataSource);
            Assert.Equal(useMaster ? "master" : "", builder.InitialCatalog);
            Assert.Equal(integrated, builder.IntegratedSecurity);
            Assert.Equal(integrated ? "" : "installer", builder.UserID);
            Assert.Equal(integrated ? "" : "p;w'd", builder.Password);
        }

        [Theory]
        [InlineData("11.0.7001.0", false, false)]
        [InlineData("12.0.6024.0", true, true)]
        [InlineData("13.0.5026.0", true, false)]
        [InlineData("16.0.1000.6", true, false)]
        public void Version_checks_block_old_servers_and_warn_on_unsupported_ones(string version, bool minimumOrAbove, bool deprecated)
        {
            // Major 11 is below the minimum, 12 meets it but is deprecated, and 13 and 16 pass
            // both checks.
            Assert.Equal(minimumOrAbove, SQLUtilities.IsMinimumMajorVersionOrAbove(version));
            Assert.Equal(deprecated, SQLUtilities.IsDeprecatedMajorVersion(version));
        }

        [Fact]
        public void Version_checks_throw_FormatException_on_a_malformed_version()
        {
            // A non-numeric part makes both checks throw FormatException rather than return false.
            Assert.Throws<FormatException>(() => SQLUtilities.IsMinimumMajorVersionOrAbove("12.x"));
            Assert.Throws<FormatException>(() => SQLUtilities.IsDeprecatedMajorVersion("12.x"));
        }

        [Fact]
        public void GetSQLServerReleaseNameFromVersion_names_the_release_of_the_major_version()
        {
            Assert.Equal("SQL Server 2014", SQLUtilities.GetSQLServerReleaseNameFromVersion(Utilities.Constants.VERSIONS.MINIMUM_SQL_SERVER_VERSION));
            Assert.Equal("SQL Server 2019", SQLUtilities.GetSQLServerReleaseNameFromVersion(new Version(15, 0, 4153)));
        }
    }
}
