/*
 * Mutable name-value setting with a nullable database ID.
 */
namespace Dorlavex.Master.Helpers.Settings
{
    public interface ISetting
	{
		string Name { get; set; }
		string Value { get; set; }
		int? DatabaseID { get; set; }
	}
}
