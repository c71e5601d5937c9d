/*
 * One member, Grouping, which is value 0 and therefore the default.
 */
namespace Dorlavex.Master.Models
{
    public enum AppGeneratedDataType
    {
        Grouping
    }
}
