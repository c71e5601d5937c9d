
/*
 * Links a custom action to a database and names a dimension, a property and a stream there as
 * text. The two navigations follow CustomActionID and DatabaseID.
 */
namespace Dorlavex.Master.Entities
{
	public partial class EFCustomActionDatabase
	{
		public int ID { get; set; }
		public int CustomActionID { get; set; }
		public int DatabaseID { get; set; }
		public string Dimension { get; set; }
		public string Property { get; set; }
		public string Stream { get; set; }
		public virtual EFCustomAction CustomAction { get; set; }
		public virtual EFDatabase Database { get; set; }
	}
}
