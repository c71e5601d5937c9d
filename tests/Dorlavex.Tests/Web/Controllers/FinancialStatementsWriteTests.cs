/*
 * Checks that each write endpoint for statements, statement details and account mappings asks for
 * the manage right and not only the read right. Every controller or handler gets the ReadOnly
 * authoriser, whose read check passes and whose manage check throws UnauthorizedAccessException.
 * Any other member a Fake is asked for throws NotSupportedException, so the exact exception
 * Assert.Throws expects can only come from the manage check.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Dorlavex.Controllers.API;
using Dorlavex.Controllers.API.Databases;
using Dorlavex.Controllers.API.StatementsControllerUtilities;
using Dorlavex.FS;
using Dorlavex.FS.Handlers.GetDetailsByStatementID;
using Dorlavex.FS.Handlers.GetStatementByID;
using Dorlavex.FS.Models;
using Dorlavex.Identity;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Shared.CQS;
using Xunit;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// Creating or saving a database's statements, a statement's details or its account mappings changes them,
    /// so it needs the right to manage the database's custom statements; read rights are not enough.
    /// </summary>
    public class FinancialStatementsWriteTests
    {
        // As in FinancialStatementsReplaceTests: Mono's remoting proxy cannot carry NotAuthorisedException out of a Fake.
        private static IDatabaseAuthoriser ReadOnly() => new Fake<IDatabaseAuthoriser>()
            .On("AuthoriseReadByID", _ => null)
            .On("AuthoriseManageFinanceCustomStatementsByID", _ => throw new UnauthorizedAccessException())
            .Object;

        /// <summary>
        /// The route names database 3 and mapping 4; the request body is empty.
        /// </summary>
        [Fact]
        public void A_reader_cannot_update_the_account_mappings()
        {
            // The financial statements licence reads as granted, so the licence does not stop the
            // call before the rights check.
            var licence = new Fake<ILicenceSettingContext>().On("get_Licence_Financial_Statements", _ => true).Object;
            // The last three constructor arguments are null, so the refusal must come before
            // anything uses them.
            var controller = new DatabasesAccountsController(ReadOnly(), licence, null, null, null);

            Assert.Throws<UnauthorizedAccessException>(() => controller.Update(new Identifier<DatabaseId, DatabaseGuid>.Ordinal(DatabaseId.From(3)), 4, new UpdateAccountMappingRequest()));
        }

        [Fact]
        public void A_reader_cannot_save_the_statements()
        {
            // Database 3 is reported to exist, so the call gets past the existence check to the
            // rights check.
            var databases = new Fake<IDatabaseRepository>().On("DoesDatabaseExistByID", _ => true).Object;

            Assert.Throws<UnauthorizedAccessException>(() => new DatabasesStatementsController(ReadOnly(), databases).SaveStatementsForDatabase(3, new Statement[0]));
        }

        [Fact]
        public void A_reader_cannot_create_a_statement()
        {
            // The statement names database 3; the second constructor argument is null.
            Assert.Throws<UnauthorizedAccessException>(() => new StatementsController(ReadOnly(), null).Create(new Statement { DatabaseID = 3 }));
        }

        /// <summary>
        /// The handler finds the statement's database by looking it up, so the statements service
        /// must resolve statement 4 to database 3.
        /// </summary>
        [Fact]
        public void A_reader_cannot_update_a_statements_details()
        {
            // Built without a constructor; only the two lazy query handlers the handler uses are
            // filled in.
            var statements = (StatementsService)FormatterServices.GetUninitializedObject(typeof(StatementsService));
            // Statement 4 on database 3 is returned for any ID.
            var getStatement = AutoFake.Of<IQueryHandler<GetStatementByIDQuery, Statement>>().On("Handle", _ => new Statement { ID = 4, DatabaseID = 3 }).As<IQueryHandler<GetStatementByIDQuery, Statement>>();
            var getDetails = AutoFake.Of<IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<StatementDetail>>>().As<IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<StatementDetail>>>();
            // Field here takes the target object and resolves the field on its runtime type.
            Field(statements, "LazyGetStatementByID").SetValue(statements, new Lazy<IQueryHandler<GetStatementByIDQuery, Statement>>(() => getStatement));
            Field(statements, "LazyGetDetailsByStatementID").SetValue(statements, new Lazy<IQueryHandler<GetDetailsByStatementIDQuery, IEnumerable<StatementDetail>>>(() => getDetails));
            var appContext = (Dorlavex.AppContext)FormatterServices.GetUninitializedObject(typeof(Dorlavex.AppContext));
            typeof(Dorlavex.AppContext).GetProperty("StatementsService").SetValue(appContext, statements);

            // Saving details for statement 4 must be refused by the manage check on its database
            // 3.
            Assert.Throws<UnauthorizedAccessException>(() => new UpdateStatementDetails(appContext, ReadOnly()).Handle(new UpdateStatementDetailsQuery { StatementID = 4, StatementDetails = new StatementDetail[0] }));
        }

        /// <summary>
        /// Returns the backing field of an auto-implemented property on the target's runtime type,
        /// or null if there is none.
        /// </summary>
        private static FieldInfo Field(object target, string property) =>
            target.GetType().GetField($"<{property}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
    }
}
