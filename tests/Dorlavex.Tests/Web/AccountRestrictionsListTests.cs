/*
 * Checks that the list handler yields one entry per results row, in row order. Each entry carries
 * its account code, its property dictionary and a Restricted flag read from the stored
 * restrictions XML. The theory covers a null setting and an element with no RestrictedAccounts
 * child, and in both cases every account must come out unrestricted.
 */
using System.Data;
using System.Linq;
using Dorlavex.Controllers.API.Databases.AccountRestrictionsHandlers;
using Xunit;

namespace Dorlavex.Tests.Web
{
    public class AccountRestrictionsListTests
    {
        private static DataTable Accounts()
        {
            var table = new DataTable();
            table.Columns.Add("AccountId");
            table.Columns.Add("~~Region");
            table.Rows.Add("1000", "North");
            table.Rows.Add("2000", "South");
            table.Rows.Add("3000", "East");
            return table;
        }

        /// <summary>
        /// Names accounts 2000 and 3000, so of the three rows only 1000 is expected to be
        /// unrestricted.
        /// </summary>
        private const string Stored =
            "<TransactionModeAccountRestrictions><RestrictedAccounts><AccountCode>2000</AccountCode><AccountCode>3000</AccountCode></RestrictedAccounts></TransactionModeAccountRestrictions>";

        [Fact]
        public void Each_account_row_is_listed_with_its_properties_and_marked_restricted_when_the_setting_names_it()
        {
            var list = new GenerateAccountRestrictionsList().Handle(
                new GenerateAccountRestrictionsListQuery { ResultsTable = Accounts(), RestrictedAccounts = Stored }).ToList();

            Assert.Equal(new[] { "1000", "2000", "3000" }, list.Select(a => a.AccountCode));
            Assert.Equal(new[] { false, true, true }, list.Select(a => a.Restricted));
            // list[1] is account 2000, and its properties are keyed without the "~~" prefix, so
            // Region gives South.
            Assert.Equal("South", list[1].AccountProperties["Region"]);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<TransactionModeAccountRestrictions />")]
        public void Without_stored_codes_no_account_is_restricted(string stored)
        {
            var list = new GenerateAccountRestrictionsList().Handle(
                new GenerateAccountRestrictionsListQuery { ResultsTable = Accounts(), RestrictedAccounts = stored });

            Assert.All(list, a => Assert.False(a.Restricted));
        }
    }
}
