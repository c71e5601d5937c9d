/*
 * Holds one filter's settings as plain strings: condition, data type, dimension, property and two
 * values.
 */
namespace Dorlavex.Master.Models.Project
{
	public class Filter
	{
		public string condition { get; set; }
		public string dataType { get; set; }
		public string dimension { get; set; }
		public string property { get; set; }
		public string value { get; set; }
		public string value2 { get; set; }
	}
}
