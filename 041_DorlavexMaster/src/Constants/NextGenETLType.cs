/*
 * ETL kinds, with explicit values: Unknown is -1, None is 0, CubeToModels is 1 and DesignerBuild
 * is 2.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dorlavex.Master.Constants
{
    /// <summary>
    /// StringEnumConverter makes Json.NET write and read these as member names rather than numbers,
    /// so renaming a member changes the JSON.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum NextGenETLType
    {
        Unknown = -1,

        None = 0,

        CubeToModels = 1,

        DesignerBuild = 2,
    }
}
