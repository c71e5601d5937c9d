/*
 * Holds a high-water-mark column name and its value, both as strings.
 */
namespace Dorlavex.Sync.Client
{
    public interface ICanHaveHwm
    {
        string HighWaterMarkColumnName { get; set; }

        string HighWaterMarkValue { get; set; }
    }
}
