/*
 * Checks two handlers over one account table: one turns a row into a dictionary of its properties,
 * and the other builds the grid's header names. The AccountId column holds the account code and is
 * not a property. The two "~~" columns and the unprefixed Manager column are all expected as
 * properties.
 */
using System.Data;
using System.Linq;
using Dorlavex.Controllers.API.Databases.AccountRestrictionsHandlers;
using Xunit;

namespace Dorlavex.Tests.Web
{
    public class AccountRestrictionsHandlerTests
    {
        private static DataTable AccountTable()
        {
            var table = new DataTable();
            table.Columns.Add("AccountId");
            table.Columns.Add("~~Region");
            table.Columns.Add("~~Country");
            table.Columns.Add("Manager");
            table.Rows.Add("1000", "North", "UK", "Ann");
            // The second row's country is DBNull, and the dictionary test expects it to read back
            // as an empty string.
            table.Rows.Add("2000", "South", System.DBNull.Value, "Bob");
            return table;
        }

        [Fact]
        public void Properties_of_a_row_are_keyed_by_column_name_without_the_prefix()
        {
            // CurrentRow is a zero-based index, so 1 selects the second row and Region reads
            // South.
            var result = new CreateAccountPropertiesDictionary().Handle(
                new CreateAccountPropertiesDictionaryQuery { ResultsTable = AccountTable(), CurrentRow = 1 });

            Assert.Equal(new[] { "Region", "Country", "Manager" }, result.Keys.ToArray());
            Assert.Equal("South", result["Region"]);
            Assert.Equal("", result["Country"]);
        }

        [Fact]
        public void Header_row_names_drop_the_prefix_show_account_code_and_end_with_restricted()
        {
            var result = new GetColumnNamesForHeaderRows().Handle(
                new GetColumnNamesForHeaderRowsQuery { ResultsTable = AccountTable() });

            // AccountId becomes "Account Code" at the front, the prefix is stripped from the
            // names, and "Restricted" is added after every column.
            Assert.Equal(new[] { "Account Code", "Region", "Country", "Manager", "Restricted" }, result.ToArray());
        }
    }
}
