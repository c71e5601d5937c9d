/*
 * Entity for one named, typed parameter value that belongs to a connector and carries a Sequence
 * number.
 */
namespace Dorlavex.Models.Master
{
    public class ConnectorParameter
    {
        public int ID { get; set; }
        public int ConnectorID { get; set; }
        public int Sequence { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }

        public virtual DorlavexConnect DorlavexConnect { get; set; }
    }
}
