/*
 * Flattens a ConnectorForConfiguration into a ConnectorResponseDto. It unwraps each value object,
 * turns the schedule into JSON, and serialises the configuration only after secrets have been
 * removed.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL.Connectors.Configuration;
using Shared.Models;

namespace Dorlavex.Master.Connectors.Configuration
{
    public static class ConnectorResponseDtoExtensions
    {
        public static ConnectorResponseDto ToResponseDto(this ConnectorForConfiguration connector, Maybe<ConfigurationSchema> configurationSchema)
        {
            return new ConnectorResponseDto
            {
                ID = connector.ID.Value,
                Name = connector.Name.Value,
                Description = connector.Description.Value,
                Schedule = connector.Schedule.Map(s => s.ToJson()).GetValueOrDefault(),
                LatestVersionID = connector.LatestVersionID.Value,
                Bundle = connector.BundleName.Value,
                Channel = connector.ChannelName.Value,
                Branch = connector.BranchName.Value,
                Configuration = connector.Configuration is ApiSyncConfiguration apiSync && configurationSchema.HasValue
                    ? (apiSync.WithoutSecrets() as ApiSyncConfiguration).SerialiseAsJSON(configurationSchema.Value.SchemaVersion)
                    : connector.Configuration.WithoutSecrets().SerialiseAsJSON()
            };
        }
    }
}
