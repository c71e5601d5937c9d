/*
 * Drives Base2Controller.IsExternalAccessAllowed through a subclass whose controller context
 * carries only request Items. The referer's external ID and entity type are stored there under
 * fixed keys. The theory expects access only when the referer's entity type equals the asked type
 * and its ID matches the entity's ExternalID. A missing ID on either side, a different ID or a
 * different entity type refuses.
 */
using System.Collections;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Dorlavex.Controllers;
using Dorlavex.Master.Models;
using Xunit;

namespace Dorlavex.Tests.Web.Controllers
{
    /// <summary>
    /// A dashboard or favourite opened from an external page (no sign-in) is shown only when the
    /// referer the authorise filter recorded names this entity: Base2Controller.IsExternalAccessAllowed.
    /// </summary>
    public class ExternalAccessTests
    {
        /// <summary>
        /// Only Items is overridden, since the referer values are read from it. Any other
        /// HttpContextBase member throws NotImplementedException.
        /// </summary>
        private sealed class Request : HttpContextBase
        {
            private readonly IDictionary _items = new Hashtable();
            public override IDictionary Items => _items;
        }

        private sealed class Probe : Base2Controller
        {
            public Probe(string refererExternalID, string refererEntity)
            {
                var request = new Request();
                // A null argument leaves the key absent rather than storing null, as when no
                // referer was recorded.
                if (refererExternalID != null) request.Items["RefererExternalID"] = refererExternalID;
                if (refererEntity != null) request.Items["RefererEntity"] = refererEntity;
                ControllerContext = new ControllerContext(request, new RouteData(), this);
            }

            /// <summary>
            /// Exposes the protected check to the test.
            /// </summary>
            public bool Allowed(IExternalAccessible entity, string entityType) => IsExternalAccessAllowed(entity, entityType);
        }

        private sealed class Entity : IExternalAccessible
        {
            public string ExternalID { get; set; }
        }

        [Theory]
        [InlineData("Ab12Cd", "ab12cd", "Dashboard", "Dashboard", true)]
        [InlineData(null, "ab12cd", "Dashboard", "Dashboard", false)]
        [InlineData("Ab12Cd", "zz99zz", "Dashboard", "Dashboard", false)]
        [InlineData("Ab12Cd", "ab12cd", "Favourite", "Dashboard", false)]
        [InlineData("Ab12Cd", null, null, "Dashboard", false)]
        public void Only_the_entity_the_referer_names_is_shown(string externalID, string refererID, string refererEntity, string entityType, bool allowed)
        {
            var probe = new Probe(refererID, refererEntity);

            // In the first case "Ab12Cd" matches "ab12cd", so the ID comparison is expected to
            // ignore case.
            Assert.Equal(allowed, probe.Allowed(new Entity { ExternalID = externalID }, entityType));
        }
    }
}
