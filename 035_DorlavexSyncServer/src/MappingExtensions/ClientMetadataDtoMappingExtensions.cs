/*
 * Builds a new ClientMetadata from a ClientMetadataDto by calling the shared CopyProperties
 * extension on a fresh instance with the DTO as its argument, then returns that instance.
 */
using Dorlavex.ETL.SyncSources;
using Dorlavex.Sync.CrossRuntime;
using Shared.Extensions;

namespace Dorlavex.Sync.Server.MappingExtensions
{
    public static class ClientMetadataDtoMappingExtensions
    {
        public static ClientMetadata ToModel(this ClientMetadataDto clientMetadataDto)
        {
            var clientMetadata = new ClientMetadata();
            clientMetadata.CopyProperties(clientMetadataDto);
            return clientMetadata;
        }
    }
}
