using System;
using Dorlavex.Controllers.API.Databases;
using Dorlavex.FS.Models;
using Dorlavex.Identity;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Xunit;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// Saving a database's statements, a statement's details or its account mappings changes them,
    /// so it needs the right to manage the database's custom statements; read rights are not enough.
    /// </summary>
    public class FinancialStatementsWriteTests
    {
        // As in FinancialStatementsReplaceTests: Mono's remoting proxy cannot carry NotAuthorisedException out of a Fake.
        private static IDatabaseAuthoriser ReadOnly() => new Fake<IDatabaseAuthoriser>()
            .On("AuthoriseReadByID", _ => null)
            .On("AuthoriseManageFinanceCustomStatementsByID", _ => throw new UnauthorizedAccessException())
            .Object;

        [Fact]
        public void A_reader_cannot_update_the_account_mappings()
        {
            var licence = new Fake<ILicenceSettingContext>().On("get_Licence_Financial_Statements", _ => true).Object;
            var controller = new DatabasesAccountsController(ReadOnly(), licence, null, null, null);

            Assert.Throws<UnauthorizedAccessException>(() => controller.Update(new Identifier<DatabaseId, DatabaseGuid>.Ordinal(DatabaseId.From(3)), 4, new UpdateAccountMappingRequest()));
        }

        [Fact]
        public void A_reader_cannot_save_the_statements()
        {
            var databases = new Fake<IDatabaseRepository>().On("DoesDatabaseExistByID", _ => true).Object;

            Assert.Throws<UnauthorizedAccessException>(() => new DatabasesStatementsController(ReadOnly(), databases).SaveStatementsForDatabase(3, new Statement[0]));
        }
    }
}
