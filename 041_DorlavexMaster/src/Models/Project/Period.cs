/*
 * A period type; IsCustom is true only for positive ids, and the standard types use negative ids.
 */
namespace Dorlavex.Master.Models.Project
{
	public class Period
	{
		public int depth { get; set; }
		public int id { get; set; }
		public int moving { get; set; }
		public string name { get; set; }
		public int quantity { get; set; }

		public bool IsCustom() => id > 0;
	}
}
