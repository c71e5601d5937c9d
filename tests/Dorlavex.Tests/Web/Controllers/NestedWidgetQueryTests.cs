/*
 * Builds a QueryController around hand-made state, asks it for dashboard widget 5 at a nested
 * index, and judges which database it opened by the names its metadata lookups receive. The user
 * owns three databases. The widget points at the first and holds nested queries on the other two.
 * The master, the caches and the contexts are joined by reflection, uninitialised objects and
 * fakes, with each Lazy answering a prepared object. Every run ends in NotAuthorisedException, so
 * the recorded lookups carry the evidence rather than a result.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using Dorlavex.Cache;
using Dorlavex.Controllers;
using Dorlavex.Database.Metadata;
using Dorlavex.Master;
using Dorlavex.Master.Caches;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.QueryModels;
using Shared.Exceptions;
using Xunit;
using MasterDatabase = Dorlavex.Models.Master.Database;
using WidgetXml = Dorlavex.Master.Models.WidgetXml;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// A nested table's query opened from the dashboard (Query/Widget?index=N) runs against the database of the
    /// nested query at that index: QueryController.Widget.
    /// </summary>
    public class NestedWidgetQueryTests
    {
        /// <summary>
        /// Stands in for the master's widget set: Find answers the one widget whose ID matches the
        /// first key, and null for any other key.
        /// </summary>
        private sealed class Widgets : DbSet<Widget>
        {
            private readonly Widget _widget;
            public Widgets(Widget widget) { _widget = widget; }
            public override Widget Find(params object[] keyValues) => (int)keyValues[0] == _widget.ID ? _widget : null;
        }

        /// <summary>
        /// Finds the backing field of an auto-property by the property's name, so read-only
        /// properties can be set on objects built without their constructors.
        /// </summary>
        private static FieldInfo Field(object target, string property) =>
            target.GetType().GetField($"<{property}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);

        // A Lazy<T> property answering a fake T.
        private static void Fake(object target, string property)
        {
            var field = Field(target, property);
            var type = field.FieldType.GetGenericArguments()[0];
            // Wraps a constant fake of T in a compiled Func<T>, which is the argument the Lazy<T>
            // constructor takes, because T is only known at run time.
            var value = Expression.Lambda(typeof(Func<>).MakeGenericType(type), Expression.Constant(new AutoFake(type).Object, type)).Compile();
            field.SetValue(target, Activator.CreateInstance(field.FieldType, value));
        }

        private static QueryController Controller(List<string> metadataAsked, bool ownDatabase = true)
        {
            var user = new User { ID = 1, Username = "ann" };
            foreach (var (id, name) in new[] { (7, "Sales"), (8, "Stock"), (9, "Budget") })
                user.UserDatabases.Add(new UserDatabase { DatabaseID = id, Database = new MasterDatabase { ID = id, Name = name, Type = "Standard" }, User = user, UserID = 1 });
            var dashboard = new Dashboard { ID = 3 };
            user.Dashboards.Add(dashboard);
            WidgetXml.NestedQuery Nested(int databaseID) => new WidgetXml.NestedQuery { DatabaseID = databaseID, Query = new QueryXml { View = { Mode = "Period", Dimension = "Customer" } } };
            // Widget 5 sits on a line of dashboard 3, which the user owns. With ownDatabase false,
            // its DatabaseID and Database stay null.
            var widget = new Widget
            {
                ID = 5, Type = "Nested", DatabaseID = ownDatabase ? 7 : (int?)null, Database = ownDatabase ? user.UserDatabases.First().Database : null, Line = new Line { Dashboard = dashboard },
                ModifiedOn = DateTime.UtcNow, WidgetXml = new WidgetXml { Query1 = Nested(8), Query2 = Nested(9) }
            };
            // The widget and its database reach the controller through this master, and database 7
            // alone is entered in its private ready-databases table.
            var master = new DorlavexMaster { User = user, Widgets = new Widgets(widget) };
            ((Dictionary<int, bool>)typeof(DorlavexMaster).GetField("_readyDatabases", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(master))[7] = true;

            // Each database's metadata names the dimension the queries show; the user's metadata isn't made here (no
            // cache store), so the program answers an unavailable database whose viewer sees none of its dimensions.
            var metadata = AutoFake.Of<IDatabaseMetadataCache>().On("GetOrGenerateValue", args =>
            {
                metadataAsked.Add((string)args[0]);
                return new DatabaseMetadata { Dimensions = { new Dimension { Name = "Customer" } } };
            }).As<IDatabaseMetadataCache>();
            // The cache is made without its constructor and then given only the three caches this
            // path touches, each built over the recording metadata fake.
            var cache = (Dorlavex.Cache.Cache)FormatterServices.GetUninitializedObject(typeof(Dorlavex.Cache.Cache));
            Field(cache, "DatabaseMetadataCache").SetValue(cache, metadata);
            Field(cache, "QueryResultCache").SetValue(cache, new QueryResultCache(AutoFake.Of<ICache>().As<ICache>(), metadata, null));
            Field(cache, "UserDatabaseMetadataCache").SetValue(cache, new UserDatabaseMetadataCache(cache, null, metadata, null, null, null));
            var masterContext = (MasterContext)FormatterServices.GetUninitializedObject(typeof(MasterContext));
            foreach (var property in new[] { "LazyVersion", "LazyCustomView", "LazyDefinedPeriods" })
                Fake(masterContext, property);
            var appContext = (Dorlavex.AppContext)FormatterServices.GetUninitializedObject(typeof(Dorlavex.AppContext));
            Field(appContext, "LazyCache").SetValue(appContext, new Lazy<Dorlavex.Cache.Cache>(() => cache));
            Field(appContext, "LazyMaster").SetValue(appContext, new Lazy<MasterContext>(() => masterContext));

            // Each constructor parameter gets an auto fake of its type; Single throws if
            // QueryController has more than one public constructor.
            var arguments = typeof(QueryController).GetConstructors().Single().GetParameters().Select(p => new AutoFake(p.ParameterType).Object).ToArray();
            var controller = (QueryController)Activator.CreateInstance(typeof(QueryController), arguments);
            controller.master = master;
            controller.AppContext = appContext;
            return controller;
        }

        [Theory]
        [InlineData(1, "Stock")]
        [InlineData(2, "Budget")]
        public void A_nested_tables_query_runs_against_the_database_of_the_nested_query_at_its_index(int index, string database)
        {
            var asked = new List<string>();

            // Index 1 picks Query1 on database 8, Stock, and index 2 picks Query2 on database 9,
            // Budget.
            var thrown = Assert.Throws<NotAuthorisedException>(() => Controller(asked).Widget(5, index));

            Assert.Equal(Language.YouAreNotAuthorised, thrown.Message);
            // All three lookups name the nested query's database, and none names the widget's own
            // Sales.
            Assert.Equal(new[] { database, database, database }, asked);
        }

        [Fact]
        public void A_nested_table_with_no_database_of_its_own_opens_on_its_nested_querys_database()
        {
            var asked = new List<string>();

            Assert.Throws<NotAuthorisedException>(() => Controller(asked, ownDatabase: false).Widget(5, 1));

            Assert.Equal(new[] { "Stock", "Stock", "Stock" }, asked);
        }

        [Fact]
        public void An_index_with_no_nested_query_gives_the_programs_message()
        {
            // The widget has nested queries only at indexes 1 and 2, so index 3 fails with a plain
            // Exception carrying the program's message.
            var thrown = Assert.Throws<Exception>(() => Controller(new List<string>()).Widget(5, 3));

            Assert.Equal(Language.TheNestedTableDoesNotHaveAQueryAtThisIndex, thrown.Message);
        }
    }
}
