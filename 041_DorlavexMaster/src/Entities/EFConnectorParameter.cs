
/*
 * Holds one named, typed value for a connector, with a Sequence number; the Value is text whatever
 * its Type.
 */
namespace Dorlavex.Master.Entities
{
	public partial class EFConnectorParameter
	{
		public int ID { get; set; }
		public int ConnectorID { get; set; }
		public int Sequence { get; set; }
		public string Name { get; set; }
		public string Type { get; set; }
		public string Value { get; set; }
	}
}
