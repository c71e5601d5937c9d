/*
 * Gathers what a connector configuration page needs into a name and a dictionary of anonymous
 * objects keyed by string. Every connector, bundle and channel passed in is always included. The
 * selected connector and its latest version are added only when a connector is given, and the
 * schema only when a schema is given. Both connector entries are built from one ToResponseDto
 * call, so the configuration they carry has already had its secrets removed.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.Connectors.Configuration;
using Dorlavex.Master.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Shared.Models;

namespace Dorlavex.Master.Connectors.Configuration
{
    public class ConnectorViewModel
    {
        public readonly string ConnectorName;
        public readonly Dictionary<string, object> KeyValues;

        public ConnectorViewModel(
            IEnumerable<DorlavexConnect> allConnectors,
            IEnumerable<DorlavexConnectBundle> bundles,
            IEnumerable<DorlavexConnectChannel> channels,
            Maybe<ConnectorForConfiguration> connector,
            Maybe<ConfigurationSchema> configurationSchema)
        {
            // With no connector, the name falls back to the NewDorlavexConnect language resource.
            ConnectorName = connector.Map(c => c.Name.Value).GetValueOrDefault(Language.NewDorlavexConnect);

            KeyValues = new Dictionary<string, object>
            {
                { "allConnectors", allConnectors.Select(c => new
                {
                    id = c.ID,
                    name = c.Name,
                    schedule = Schedule.FromJson(c.Schedule)?.Trigger
                }).ToArray() },
                {
                    "bundles", bundles.Select(b => new
                    {
                        name = b.Name,
                        description = b.Description,
                        logoURL =  b.LogoUrl,
                        defaultChannel = b.DefaultChannelName,
                        defaultBranch = b.DefaultBranchName
                    }).ToArray()
                },
                {
                    "channels", channels.Select(c => new
                    {
                        name = c.Name
                    }).ToArray()
                }
            };

            // Runs only when a connector is present. The keys "connector" and
            // "connectorLatestVersion" are therefore either both absent or both present.
            connector.Execute(c =>
            {
                var response = c.ToResponseDto(configurationSchema);

                // The connector entry holds identity and schedule, while the version entry below
                // holds bundle, channel, branch and the stripped configuration.
                KeyValues.Add("connector", new
                {
                    id = response.ID,
                    name = response.Name,
                    description = response.Description,
                    schedule = response.Schedule
                });

                KeyValues.Add("connectorLatestVersion", new
                {
                    id = response.LatestVersionID,
                    bundle = response.Bundle,
                    channel = response.Channel,
                    branch = response.Branch,
                    configuration = response.Configuration
                });
            });

            // The schema is added last, already serialised to JSON text rather than as an object.
            configurationSchema.Execute(s => KeyValues.Add("configurationSchema", s.SerialiseAsJSON()));
        }
    }
}
