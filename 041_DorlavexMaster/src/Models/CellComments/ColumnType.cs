/*
 * Column kinds that Json.NET writes as their names, not numbers, through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dorlavex.Master.Models.CellComments
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ColumnType
    {
        Sum,
        Variance,
        VariancePercent
    }
}
