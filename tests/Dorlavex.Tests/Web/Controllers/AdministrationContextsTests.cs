/*
 * Creates administration controllers by reflection with faked dependencies, swapping in chosen
 * fakes by parameter type, then checks that converting a database asks the version context to
 * create version 1 for it and that the custom period type grid returns the type keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Dorlavex.Areas.Administration.Controllers;
using Dorlavex.Master;
using Dorlavex.Models.Master;
using Xunit;
using CustomPeriodType = Dorlavex.Master.Models.CustomPeriodType;
using DatabaseProjectVersion = Dorlavex.Master.Models.DatabaseProjectVersion;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// The administration controllers, built as Autofac builds them (the constructor with the most parameters), hold
    /// the contexts their actions use: DatabaseController.Convert and HomeController.CustomPeriodTypeGrid.
    /// </summary>
    public class AdministrationContextsTests
    {
        private static T Controller<T>(Dictionary<Type, AutoFake> fakes) where T : BaseController
        {
            // Takes the constructor with the most parameters; on a tie, the first that reflection
            // returns.
            var constructor = typeof(T).GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters()
                .Select(p => (fakes.TryGetValue(p.ParameterType, out var fake) ? fake : new AutoFake(p.ParameterType)).Object).ToArray();
            var controller = (T)constructor.Invoke(arguments);
            // Every controller built here has a master whose signed-in user has ID 1.
            controller.master = new DorlavexMaster { User = new User { ID = 1, Username = "dorlavex" } };
            return controller;
        }

        [Fact]
        public void Converting_a_database_that_is_not_ready_creates_its_first_version()
        {
            var versions = AutoFake.Of<Dorlavex.Master.Contexts.IVersionCreationContext>();
            var databases = AutoFake.Of<Dorlavex.Master.Contexts.IDatabaseRepository>()
                .On("GetByID", args => new Dorlavex.Master.Models.Database { ID = (int)args[0], Name = "Sales", Title = "Sales" });
            var controller = Controller<DatabaseController>(new Dictionary<Type, AutoFake>
                { [typeof(Dorlavex.Master.Contexts.IVersionCreationContext)] = versions, [typeof(Dorlavex.Master.Contexts.IDatabaseRepository)] = databases });
            // MasterContext and AppContext are created without running their constructors; only
            // the Organisation backing field and the LazyMaster property are filled in by
            // reflection, so the controller reaches a context with a faked organisation.
            var masterContext = (MasterContext)FormatterServices.GetUninitializedObject(typeof(MasterContext));
            typeof(MasterContext).GetField("<Organisation>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(masterContext, AutoFake.Of<Dorlavex.Identity.IOrganisation>().Object);
            var appContext = (Dorlavex.AppContext)FormatterServices.GetUninitializedObject(typeof(Dorlavex.AppContext));
            typeof(Dorlavex.AppContext).GetProperty("LazyMaster", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(appContext, new Lazy<MasterContext>(() => masterContext));
            controller.AppContext = appContext;

            controller.Convert(7);

            // Single fails unless Create was called exactly once; its first argument is the new
            // version, expected to belong to database 7 with number 1.
            var created = (DatabaseProjectVersion)versions.Calls.Single(c => c.Member == "Create").Args[0];
            Assert.Equal((7, 1), (created.DatabaseID, created.Number));
        }

        [Fact]
        public void The_custom_period_type_grid_lists_the_custom_period_types()
        {
            var types = AutoFake.Of<Dorlavex.Master.Contexts.Interfaces.ICustomPeriodTypeContext>()
                .On("AsEnumerable", _ => new List<CustomPeriodType> { new CustomPeriodType { ID = 3, Name = "Season" }, new CustomPeriodType { ID = 5, Name = "Quarter" } });

            var result = Controller<HomeController>(new Dictionary<Type, AutoFake> { [typeof(Dorlavex.Master.Contexts.Interfaces.ICustomPeriodTypeContext)] = types })
                .CustomPeriodTypeGrid(new Dorlavex.Extensions.Table.Request { KeysOnly = true });

            // Keys come back as strings, in the order the fake lists the types.
            Assert.Equal(new[] { "3", "5" }, ((Dorlavex.Extensions.Table.Response)result.Data).Keys);
        }
    }
}
