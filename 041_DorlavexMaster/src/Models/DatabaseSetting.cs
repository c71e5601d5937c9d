/*
 * Holds one database setting: whether views use the AB swap method.
 */
namespace Dorlavex.Master.Models
{
    public class DatabaseSetting
    {
        //views
        public bool UseABSwapMethod { get; set; }
    }
}
