/*
 * Carries body markup, user and settings JSON, and a statement-management flag.
 */
namespace Dorlavex.ViewModels
{
	public class FSHomeViewModel
	{
		public string Body { get; set; }
		public string UserJson { get; set; }
		public string SettingsJson { get; set; }
		public bool HasMangeStatementPermission { get; set; }
	}
}
