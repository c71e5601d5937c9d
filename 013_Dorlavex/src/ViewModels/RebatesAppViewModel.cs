/*
 * Carries rebates page markup, title, user JSON, base URL, version and feature flags. The user
 * model's ID serializes as a global user identifier.
 */
namespace Dorlavex.ViewModels
{
	public class RebatesAppViewModel
	{
		public string Body { get; set; }
		public string Head { get; set; }
		public string PageTitle { get; set; }
		public string UserJson { get; set; }
		public string DorlavexUrl { get; set; }
		public string DorlavexVersion { get; set; }
		public string FeatureFlags { get; set; }
	}

	public class RebatesUserModel
	{
		[Newtonsoft.Json.JsonConverter(typeof(Dorlavex.Identity.GlobalIdentifierConverter<Dorlavex.Identity.UserId>))]
		public int ID { get; set; }

		public string Username { get; set; }

		public string Language { get; set; }
	}
}
