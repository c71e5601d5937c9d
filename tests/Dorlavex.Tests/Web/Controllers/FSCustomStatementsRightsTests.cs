/*
 * Checks that financial currency and custom sort order endpoints use the rights on the database
 * that holds the record. Controller<T> builds a controller around one master context and one
 * statements service. In those, database 3 holds currency 8 and statement 5 sits on database 7.
 * Every constructor parameter gets the Rights authoriser, which lets the user manage only database
 * 3 and refuses reads of database 7. The currency command handlers are fakes whose calls the tests
 * inspect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web.Http;
using Dorlavex.Controllers.API;
using Dorlavex.Controllers.API.Databases.FSCustomStatements;
using Dorlavex.FS;
using Dorlavex.FS.Handlers.FinancialCurrency;
using Dorlavex.FS.Handlers.GetCustomSortOrderByStatementID;
using Dorlavex.FS.Handlers.GetStatementByID;
using Dorlavex.FS.Models;
using Dorlavex.Master;
using Dorlavex.Master.Authorisers.Databases;
using Shared.CQS;
using Xunit;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// A database's financial currency and a statement's custom sort order are reached only with the
    /// rights on their own database: FinancialCurrencyController and CustomSortOrderController.
    /// </summary>
    public class FSCustomStatementsRightsTests
    {
        // Database 3 is managed by the user and holds currency 8; database 7 may not be read.
        private static IDatabaseAuthoriser Rights() => new Fake<IDatabaseAuthoriser>()
            .On("AuthoriseReadByID", args => (int)args[0] == 7 ? throw new UnauthorizedAccessException() : (object)null)
            .On("AuthoriseManageFinanceCustomStatementsByID", args => (int)args[0] == 3 ? (object)null : throw new UnauthorizedAccessException())
            .Object;

        /// <summary>
        /// xUnit makes a new class instance for each test, so these fakes and their recorded calls
        /// start fresh in every test.
        /// </summary>
        private readonly AutoFake _currencies = AutoFake.Of<IFinancialCurrencyService>();
        private readonly AutoFake _update = AutoFake.Of<ICommandHandler<UpdateFinancialCurrencyCommand>>();
        private readonly AutoFake _create = AutoFake.Of<ICommandHandler<CreateNewFinancialCurrencyCommand>>();

        /// <summary>
        /// Wires a controller of type T so that its AppContext reaches the fakes below. A test may
        /// call this more than once; each call sets the same answers on the shared fakes again.
        /// </summary>
        private T Controller<T>() where T : BaseApiController
        {
            // The currency service hands out the shared update and create fakes. Its by-database
            // query returns currency 8 only for database 3 and null for any other database.
            _currencies.On("get_UpdateFinancialCurrency", _ => _update.Object).On("get_CreateNewFinancialCurrency", _ => _create.Object)
                .On("get_GetFinancialCurrencyByDatabaseID", _ => AutoFake.Of<IQueryHandler<GetFinancialCurrencyByDatabaseIDQuery, FinancialCurrency>>()
                    .On("Handle", args => ((GetFinancialCurrencyByDatabaseIDQuery)args[0]).DatabaseID == 3 ? new FinancialCurrency { ID = 8, DatabaseID = 3 } : null).Object);
            var master = (MasterContext)FormatterServices.GetUninitializedObject(typeof(MasterContext));
            // The master context's financial statement service is reached lazily and exposes only
            // the currency service.
            Set(master, "<LazyFinancialStatementService>k__BackingField", new Lazy<IFinancialStatementService>(() =>
                AutoFake.Of<IFinancialStatementService>().On("get_FinancialCurrencyService", _ => _currencies.Object).As<IFinancialStatementService>()));
            var statements = (StatementsService)FormatterServices.GetUninitializedObject(typeof(StatementsService));
            // Any statement ID resolves to statement 5 on database 7, the database Rights refuses
            // to read.
            Set(statements, "<LazyGetStatementByID>k__BackingField", new Lazy<IQueryHandler<GetStatementByIDQuery, Statement>>(() =>
                AutoFake.Of<IQueryHandler<GetStatementByIDQuery, Statement>>().On("Handle", _ => new Statement { ID = 5, DatabaseID = 7 }).As<IQueryHandler<GetStatementByIDQuery, Statement>>()));
            // The sort order for any statement is one entry for Region.
            Set(statements, "<LazyGetCustomSortOrderByStatementID>k__BackingField", new Lazy<IQueryHandler<GetCustomSortOrderByStatementIDQuery, IEnumerable<CustomSortOrder>>>(() =>
                AutoFake.Of<IQueryHandler<GetCustomSortOrderByStatementIDQuery, IEnumerable<CustomSortOrder>>>()
                    .On("Handle", _ => new[] { new CustomSortOrder { DimensionName = "Region" } }).As<IQueryHandler<GetCustomSortOrderByStatementIDQuery, IEnumerable<CustomSortOrder>>>()));
            var appContext = (Dorlavex.AppContext)FormatterServices.GetUninitializedObject(typeof(Dorlavex.AppContext));
            // LazyMaster is set through its non-public property here, not its backing field.
            typeof(Dorlavex.AppContext).GetProperty("LazyMaster", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(appContext, new Lazy<MasterContext>(() => master));
            typeof(Dorlavex.AppContext).GetProperty("StatementsService").SetValue(appContext, statements);

            // Each constructor parameter gets its own Rights() fake, so T's single constructor
            // must take only parameters an IDatabaseAuthoriser can fill.
            var controller = (T)Activator.CreateInstance(typeof(T), typeof(T).GetConstructors().Single().GetParameters().Select(p => (object)Rights()).ToArray());
            // AppContext is non-public on BaseApiController and is set after construction.
            typeof(BaseApiController).GetProperty("AppContext", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, appContext);
            return controller;
        }

        /// <summary>
        /// Sets a non-public instance field by exact name on the object's own runtime type; a
        /// missing name gives a null FieldInfo and a NullReferenceException.
        /// </summary>
        private static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        [Fact]
        public void A_currency_is_deleted_only_by_a_manager_of_its_own_database()
        {
            // Database 7 fails the manage check, so the call must stop at the rights check, before
            // any currency lookup.
            Assert.Throws<UnauthorizedAccessException>(() => Controller<FinancialCurrencyController>().Delete(7, 8));
            // Database 3 passes the manage check but holds currency 8, not 9. The request must be
            // refused as an HTTP response instead of deleting the other record.
            Assert.Throws<HttpResponseException>(() => Controller<FinancialCurrencyController>().Delete(3, 9));
        }

        [Fact]
        public void An_update_does_not_reach_the_currency_of_another_database()
        {
            // Currency 9 belongs to database 7 while the route names database 3, which the user
            // manages; the update must stop before its handler.
            Assert.Throws<HttpResponseException>(() => Controller<FinancialCurrencyController>().Update(3, new FinancialCurrency { ID = 9, DatabaseID = 7 }));

            // No call on the update handler means no write reached database 7's currency.
            Assert.Empty(_update.Calls);
        }

        [Fact]
        public void A_currency_is_created_in_the_database_it_is_posted_to()
        {
            // The route says 3 and the body says 7; Rights lets the call pass only for 3.
            Controller<FinancialCurrencyController>().Create(3, new FinancialCurrency { DatabaseID = 7 });

            // The single create command must carry database 3, taken from the route rather than
            // the posted body.
            Assert.Equal(3, ((CreateNewFinancialCurrencyCommand)_create.Calls.Single().Args[0]).FinancialCurrency.DatabaseID);
        }

        [Fact]
        public void A_statements_sort_order_is_not_shown_to_one_who_may_not_read_its_database()
        {
            // Statement 5 lives on database 7, whose read check throws. ToList forces the result,
            // so the check must happen by the time the list is built.
            Assert.Throws<UnauthorizedAccessException>(() => Controller<CustomSortOrderController>().Get(5, "Region").ToList());
        }
    }
}
