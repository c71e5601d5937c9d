/*
 * An immutable request to build one database, carrying its request type and optional metadata;
 * Newtonsoft.Json can recreate it through the marked constructor.
 */
using Dorlavex.Master.Constants;
using Newtonsoft.Json;
namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public class BuildRequest
    {
        /// <summary>
        /// Uses the shared BuildRequestMetadata.Default instance rather than a new one.
        /// </summary>
        public BuildRequest(int databaseID, DatabaseBuildRequestType buildRequestType)
            : this(databaseID, buildRequestType, BuildRequestMetadata.Default) { }

        /// <summary>
        /// Json.NET matches the JSON properties to these parameter names when it rebuilds a
        /// request.
        /// </summary>
        [JsonConstructor]
        public BuildRequest(int databaseID, DatabaseBuildRequestType buildRequestType, BuildRequestMetadata requestMetadata)
        {
            DatabaseID = databaseID;
            BuildRequestType = buildRequestType;
            RequestMetadata = requestMetadata;
        }

        public int DatabaseID { get; }

        public DatabaseBuildRequestType BuildRequestType { get; }

        public BuildRequestMetadata RequestMetadata { get; }
    }

    public class BuildRequestMetadata
    {
        /// <summary>
        /// A single shared instance whose property can be set, so a change to it is seen by every
        /// request built with the default.
        /// </summary>
        public static readonly BuildRequestMetadata Default = new BuildRequestMetadata();

        public int? BuildTriggerSourceID { get; set; }
    }
}
