/*
 * Input for GetPropertyToMapHandler: the metadata to search and the name to match.
 */
using Dorlavex.Database.Metadata;
using Shared.CQS;
namespace Dorlavex.FS.Queries
{
    public class GetPropertyToMapQuery : IQuery<string>
    {
        public DatabaseMetadata DatabaseMetadata { get; set; }
        public string TopLevelDimension { get; set; }
    }
}
