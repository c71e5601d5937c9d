/*
 * Pairs a numeric ID with an AppGeneratedDataType and carries nothing else.
 */
namespace Dorlavex.Master.Models
{
    public class AppGeneratedData
    {
        public int ID { get; set; }

        public AppGeneratedDataType Type { get; set; }
    }
}
