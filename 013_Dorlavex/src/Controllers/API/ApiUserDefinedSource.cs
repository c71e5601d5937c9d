/*
 * Plain data holder with a name, a type and notes, all strings.
 */
namespace Dorlavex.Controllers.API
{
	public class ApiUserDefinedSource
	{
		public string Name { get; set; }
		public string Type { get; set; }
		public string Notes { get; set; }
	}
}
