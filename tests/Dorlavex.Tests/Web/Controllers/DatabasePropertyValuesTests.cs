/*
 * Checks that cached property values of a database are not handed to a user who may not view it.
 * The test fills a cache built without its constructor with values for database 7, then has user 2
 * ask DatabaseController.Property for those same values. A real DatabasePropertiesCache runs over
 * fakes of its metadata cache and database repository. The controller reaches the cache through an
 * AppContext whose lazy cache returns it. The test expects the error payload rather than the
 * stored list.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Dorlavex.Cache;
using Dorlavex.Controllers;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Contexts;
using Dorlavex.Models.Master;
using Shared.Cache;
using Xunit;
using MasterDatabase = Dorlavex.Models.Master.Database;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// A database's property values (DatabaseController.Property) are shown only to a user who may view the database,
    /// also when another user's request has already put them in the cache.
    /// </summary>
    public class DatabasePropertyValuesTests
    {
        /// <summary>
        /// Database set for the controller's master context; only Find is overridden, so any other
        /// member runs DbSet's own behaviour.
        /// </summary>
        private sealed class Databases : DbSet<MasterDatabase>
        {
            /// <summary>
            /// Answers any ID with a database of that ID named Sales. The first key must be an int,
            /// or the cast throws.
            /// </summary>
            public override MasterDatabase Find(params object[] keyValues) => new MasterDatabase { ID = (int)keyValues[0], Name = "Sales" };
        }

        /// <summary>
        /// Returns the backing field of an auto-implemented property, so a get-only property can be
        /// set on an object made without its constructor; the result is null if no such field
        /// exists.
        /// </summary>
        private static FieldInfo Field(Type type, string property) =>
            type.GetField($"<{property}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);

        [Fact]
        public void A_user_without_the_database_gets_no_cached_property_values()
        {
            // GetOrGenerateValue gives a new DatabaseMetadata for any arguments, and GetByID gives
            // database 7; DatabasePropertiesCache is built over these two fakes.
            var metadata = AutoFake.Of<IDatabaseMetadataCache>().On("GetOrGenerateValue", args => new DatabaseMetadata()).As<IDatabaseMetadataCache>();
            var databases = AutoFake.Of<IDatabaseRepository>().On("GetByID", args => new Dorlavex.Master.Models.Database { ID = 7, Name = "Sales" }).As<IDatabaseRepository>();
            // GetUninitializedObject makes the cache with every field at its default and runs no
            // constructor.
            var cache = (Dorlavex.Cache.Cache)FormatterServices.GetUninitializedObject(typeof(Dorlavex.Cache.Cache));
            // Runs CacheCore's one-string constructor on that object, with a new GUID string, so
            // only the base part is set up; Cache's own constructor never runs.
            typeof(CacheCore).GetConstructor(new[] { typeof(string) }).Invoke(cache, new object[] { Guid.NewGuid().ToString() });
            // Puts a real DatabasePropertiesCache into the cache's DatabasePropertiesCache
            // property, built on the cache itself and the two fakes.
            Field(typeof(Dorlavex.Cache.Cache), "DatabasePropertiesCache").SetValue(cache, new DatabasePropertiesCache(cache, metadata, databases));
            var appContext = (Dorlavex.AppContext)FormatterServices.GetUninitializedObject(typeof(Dorlavex.AppContext));
            // AppContext is also made without a constructor; its lazy cache returns the object
            // above, so the controller reads the same store the values go into.
            Field(typeof(Dorlavex.AppContext), "LazyCache").SetValue(appContext, new Lazy<Dorlavex.Cache.Cache>(() => cache));

            // Another user's request has cached the values.
            cache.DatabasePropertiesCache.StoreValues(new List<string> { "North", "South" }, 7, "Customer", "Region");

            // Each parameter of DatabaseController's constructor gets an AutoFake of its type;
            // Single throws if the controller has more than one public constructor.
            var arguments = typeof(DatabaseController).GetConstructors().Single().GetParameters().Select(p => new AutoFake(p.ParameterType).Object).ToArray();
            var controller = (DatabaseController)Activator.CreateInstance(typeof(DatabaseController), arguments);
            // The master context holds user 2 and the Databases set above, whose Find returns
            // Sales for any ID.
            controller.master = new DorlavexMaster { User = new User { ID = 2, Username = "bob" }, Databases = new Databases() };
            controller.AppContext = appContext;

            // Asks for the same database 7, entity and attribute as the stored values, so the
            // cached list would be returned if nothing checked the user.
            var result = controller.Property(7, "Customer", "Region", null, false);

            // The program's error payload (BaseController.ExceptionResult), not the values.
            Assert.Equal("ExceptionResultPayload", result.Data.GetType().Name);
        }
    }
}
