/*
 * Serves the administration page for one connector, or for the connector list when no id is given,
 * and turns away callers who lack connector administration rights. Index checks permission and
 * builds a StandardViewModel from the connector view model that GetViewModel returns. It then
 * attaches HTML head and body fragments fetched from an external front-end server. When an id is
 * given, GetViewModel migrates that connector, loads it with its latest version, picks a metadata
 * branch and parses that branch's configuration schema. Any failure along that path is raised as a
 * NotValidException through ThrowInvalidConnectorMessage.
 */
using Dorlavex.ETL.Connectors.Configuration;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Connectors;
using Dorlavex.Master.Connectors.Configuration;
using Dorlavex.Master.Connectors.Migrate;
using Dorlavex.Master.Connectors.Permissions;
using Dorlavex.Models.Master;
using Dorlavex.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Dorlavex.Controllers;
using Dorlavex.Controllers.ExternalFrontendAssets;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using CSharpFunctionalExtensions;
using Newtonsoft.Json.Linq;

namespace Dorlavex.Areas.Administration.Controllers
{
    public class DorlavexConnectController : Base2Controller
    {
        private IDorlavexConnectContext DorlavexConnectContext { get; }
        private IDorlavexConnectVersionContext DorlavexConnectVersionContext { get; }
        private IDorlavexConnectMetadataContext DorlavexConnectMetadataContext { get; }
        private IConnectorRepository ConnectorRepository { get; }
        private IConnectorPermissions ConnectorPermissions { get; }

        public DorlavexConnectController(
            IDorlavexConnectContext dorlavexConnectContext,
            IDorlavexConnectVersionContext dorlavexConnectVersionContext,
            IDorlavexConnectMetadataContext dorlavexConnectMetadataContext,
            IConnectorRepository connectorRepository,
            IConnectorPermissions connectorPermissions)
        {
            DorlavexConnectContext = dorlavexConnectContext;
            DorlavexConnectVersionContext = dorlavexConnectVersionContext;
            DorlavexConnectMetadataContext = dorlavexConnectMetadataContext;
            ConnectorRepository = connectorRepository;
            ConnectorPermissions = connectorPermissions;
        }

        [HttpGet]
        public async Task<ActionResult> Index(int? id)
        {
            // Non-administrators get a NotFoundException, so the page reports not found rather
            // than forbidden.
            if (!ConnectorPermissions.CanAdminister)
            {
                throw new NotFoundException(typeof(DorlavexConnectController));
            }

            var model = new StandardViewModel(AppContext);
            // GetViewModel can throw NotValidException for a connector owned by a solution, an
            // unparsable schema or a failed mapping, which ends the request before any page state
            // is set.
            var viewModel = GetViewModel(id);

            model.PageTitle = viewModel.ConnectorName;
            model.KeyValues = viewModel.KeyValues;
            model.StylesheetBundleNames.Add("administration-dorlavexConnect");
            model.ScriptBundleNames.Add("shared-schedule-js2");
            model.ScriptBundleNames.Add("views-administration-connector-index");
            model.BodyClasses.Add("loading-overlay");
            model.BodyClasses.Add("js-tab-page");

            // Load front-end assets from external frontends-server
            var baseUrl = GetFrontendAssetsUrl.LoadBaseUrl();
            var fullUrl = ExternalFrontendPages.DorlavexConnectConfigComponent.GetPageUrl(baseUrl);
            // The external assets are awaited before the view is returned, and their head and body
            // HTML are passed to the model unchanged.
            var frontendAssets = await new LoadExternalAssets().Handle(new LoadExternalAssetsQuery { BaseUrl = fullUrl });
            model.ExternalAssetsHeadHtml = frontendAssets.Head;
            model.ExternalAssetsBodyHtml = frontendAssets.Body;

            return View(STANDARD_VIEW_NAME, model);
        }

        private ConnectorViewModel GetViewModel(int? connectorId)
        {
            var allConnectors = DorlavexConnectContext.GetAll();

            if (connectorId != null)
            {
                // Migration runs before the connector and its version are read, so whatever it
                // changes shows in the data loaded below.
                new MigrationService(ConnectorRepository, DorlavexConnectVersionContext).Migrate(ConnectorId.From(connectorId.Value));
                var connector = DorlavexConnectContext.GetByIdOrThrow(connectorId.Value);
                // Connectors that belong to a solution are rejected here with a coded message that
                // holds the connector's name.
                if (connector.SolutionID != null)
                {
                    ThrowInvalidConnectorMessage(connectorId.Value, $"CANNOT_DELETE_SOLUTION_ITEM:{"Connector"}:{connector.Name}");
                }

                var connectorLatestVersion = DorlavexConnectVersionContext.GetLatestForDorlavexConnectOrDefault(connector.ID);
                var branch = DorlavexConnectMetadataContext.GetBestMatchingBranch(connectorLatestVersion.Channel, connectorLatestVersion.Branch, connectorLatestVersion.Channel);
                // TapError throws, so .Value is only reached when the schema parsed. A branch
                // schema that is not valid JSON object text ends the request with the parse error
                // in the message.
                var configurationSchema = CSharpFunctionalExtensions.Result.Try(() => JObject.Parse(branch.ConfigurationSchema))
                    .Map(schema => new ConfigurationSchema(schema))
                    .TapError(e =>
                    {
                        ThrowInvalidConnectorMessage(connectorId.Value, "Could not parse schema: " + e);
                    }).Value;

                // The results are narrowed to items whose name equals the latest version's bundle
                // or channel exactly, so the view gets zero or more exact matches rather than
                // everything returned.
                var bundles = DorlavexConnectMetadataContext.GetAllBundles(connectorLatestVersion.Bundle)
                    .Where(bundle => bundle.Name == connectorLatestVersion.Bundle);
                var channels = DorlavexConnectMetadataContext.GetAllChannels(connectorLatestVersion.Channel)
                    .Where(channel => channel.Name == connectorLatestVersion.Channel);

                // As with the schema, a failed mapping result becomes a thrown NotValidException
                // that carries the mapping's error text.
                return ConnectorForConfigurationMap.Create(connector, connectorLatestVersion)
                    .Map(c => new ConnectorViewModel(allConnectors, bundles, channels, c, configurationSchema))
                    .TapError(e =>
                    {
                        ThrowInvalidConnectorMessage(connectorId.Value, e);
                    }).Value;
            }
            else
            {
                // Without an id the view gets every bundle and channel, and no connector or
                // schema.
                var bundles = DorlavexConnectMetadataContext.GetAllBundles();
                var channels = DorlavexConnectMetadataContext.GetAllChannels();
                return new ConnectorViewModel(allConnectors, bundles, channels, Maybe.None, Maybe.None);
            }
        }

        private void ThrowInvalidConnectorMessage(int connectorId, string message)
        {
            // The report is keyed by the fixed name DorlavexConnect and the connector id as text,
            // with the message as its only entry.
            throw new NotValidException(new Report("DorlavexConnect", connectorId.ToString(), new System.Collections.Generic.List<Message> { new Message(message) }));
        }
    }
}
