/*
 * Builds the connector versions controller through its single constructor with fakes for runs,
 * versions and permissions, then checks that a run refused for lack of run permission throws and
 * never asks the run context to create a run.
 */
using System.Linq;
using Dorlavex.Controllers.API.Connectors;
using Dorlavex.Master.Connectors.Permissions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// Running a connector version (DorlavexConnectVersionsController.RunSpecificVersion, and the latest-run endpoint
    /// through it) needs the connector run permission, as listing connectors does.
    /// </summary>
    public class ConnectorRunPermissionTests
    {
        [Fact]
        public void A_user_without_run_permission_is_refused_and_no_run_is_created()
        {
            var runs = AutoFake.Of<IDorlavexConnectRunContext>();
            var versions = AutoFake.Of<IDorlavexConnectVersionContext>()
                .On("GetByVersionOrThrow", args => new DorlavexConnectVersion { ID = 11, Version = 2 });
            // get_CanRun is the getter of the CanRun property; answering false denies the run.
            var permissions = AutoFake.Of<IConnectorPermissions>().On("get_CanRun", args => false);
            var arguments = typeof(DorlavexConnectVersionsController).GetConstructors().Single().GetParameters()
                .Select(p => p.ParameterType == typeof(IDorlavexConnectRunContext) ? runs.Object
                    : p.ParameterType == typeof(IDorlavexConnectVersionContext) ? versions.Object
                    : p.ParameterType == typeof(IConnectorPermissions) ? permissions.Object
                    : new AutoFake(p.ParameterType).Object)
                .ToArray();
            var controller = (DorlavexConnectVersionsController)typeof(DorlavexConnectVersionsController).GetConstructors().Single().Invoke(arguments);

            Assert.Throws<NotAuthorisedException>(() => controller.RunSpecificVersion(3, 2));

            // No Create call means the check came before any run was recorded.
            Assert.DoesNotContain(runs.Calls, c => c.Member == "Create");
        }
    }
}
