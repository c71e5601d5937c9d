/*
 * Minimal ID and name pair, used where one connector lists others, as in TriggeredBy.
 */
namespace Dorlavex.Master.Connectors
{
	public class SimpleConnectorDto
	{
		public SimpleConnectorDto(int id, string name)
		{
			ID = id;
			Name = name;
		}

		public int ID { get; set; }
		public string Name { get; set; }
	}
}
