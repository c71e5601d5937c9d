
namespace Dorlavex.Master.Entities
{
	/// <summary>
	/// A row of data the application generates itself (for example a grouping's mapping table); Type holds the AppGeneratedDataType name.
	/// </summary>
	public partial class EFAppGeneratedData
	{
		public int ID { get; set; }
		public string Type { get; set; }
	}
}
