/*
 * Tests small SQL Server helpers: bracket quoting, the application name in a connection string, GO
 * batch splitting, null parameters, conversion error numbers and lazy opening of
 * WrappedSqlConnection. Most of these are pure string checks. The last test points at port 1 on
 * the loopback address with a one-second connect timeout, so the failure on first use comes
 * quickly.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Shared.Extensions;
using Shared.Sql.Connection;
using Shared.Sql.MSSqlErrorNumber;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class SqlHelpersTests
    {
        [Theory]
        [InlineData("Table", "[Table]")]
        [InlineData("a]b", "[a]]b]")]
        [InlineData("", "[]")]
        public void QuoteIdentifier_brackets_and_escapes(string name, string expected)
        {
            Assert.Equal(expected, name.QuoteIdentifier());
        }

        [Fact]
        public void Identifier_prints_quoted_and_connection_string_gets_its_application_name()
        {
            Assert.Equal("[Sales]]View]", global::Shared.Sql.Identifier.Create("Sales]View").ToString());
            // Only the application name should change. The result is read back through
            // SqlConnectionStringBuilder to confirm that the catalog survived.
            var changed = global::Shared.Sql.Utilities.ChangeApplicationName("Data Source=127.0.0.1;Initial Catalog=Master", "Dorlavex_Hangfire");
            Assert.Equal("Dorlavex_Hangfire", new SqlConnectionStringBuilder(changed).ApplicationName);
            Assert.Equal("Master", new SqlConnectionStringBuilder(changed).InitialCatalog);
        }

        [Fact]
        public void Scripts_split_on_GO_lines_only()
        {
            // Traced: a GO line still counts in lower case, with spaces around it or with a
            // trailing comment, but GOOD inside a string does not. The empty stretch between the
            // last two separators is not returned, which leaves three batches.
            var batches = WrappedSqlConnection.SplitBatches("create table a (x int)\r\nGO\r\nselect 'GOOD'\n  go  \n\nGO -- end\nselect 1").ToList();

            Assert.Equal(3, batches.Count);
            Assert.Contains("GOOD", batches[1]);
        }

        [Fact]
        public void Null_parameter_is_sent_as_DBNull()
        {
            // ToNullable turns a null value into DBNull.Value, since ADO.NET does not send a plain
            // null as a parameter value.
            var parameter = new SqlParameter("@x", (object)null).ToNullable();
            Assert.Equal(DBNull.Value, parameter.Value);
        }

        [Theory]
        [InlineData(245, true)]
        [InlineData(8114, true)]
        [InlineData(547, false)]
        public void Conversion_error_numbers_are_recognised(int number, bool expected)
        {
            Assert.Equal(expected, DataTypeConversionErrorCodes.Contains(number));
        }

        [Fact]
        public void Connection_opens_lazily_and_a_server_it_cannot_reach_fails_on_first_use()
        {
            // Reading DatabaseName and State must not open the connection. Only the first query
            // tries to connect, and it fails.
            using var connection = new WrappedSqlConnection("Data Source=127.0.0.1,1;Initial Catalog=Master;Integrated Security=false;User ID=x;Password=y;Connect Timeout=1");

            Assert.Equal("Master", connection.DatabaseName);
            Assert.Equal(System.Data.ConnectionState.Closed, connection.State);
            Assert.ThrowsAny<Exception>(() => connection.Integer("select 1"));
        }
    }
}
