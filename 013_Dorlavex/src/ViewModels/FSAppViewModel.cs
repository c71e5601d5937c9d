/*
 * Defines the models passed to the FS app front end. A base model holds head and body markup plus
 * JSON strings for the user, database metadata and settings. It is extended for a query view and
 * for a favourite, alongside the user shapes serialized into that JSON. User IDs pass through the
 * global identifier converter.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using static Dorlavex.Models.QueryViewModel;
using System.Collections.Generic;

namespace Dorlavex.ViewModels
{
	public class FSAppBaseModel
	{
		public string Body { get; set; }
		public string Head { get; set; }
		public string UserJson { get; set; }
		public string UserDatabaseMetadataJson { get; set; }
		public string SettingsJson { get; set; }
	}

	public class FSUserModel
	{
		public bool HasLicence { get; set; }
		public bool HasBfLicense { get; set; }
		/// <summary>
		/// Lists the profile setting names relevant to the FS app. Being static readonly, the array
		/// reference is fixed, but its items can still be changed.
		/// </summary>
		public static readonly string[] ProfileSettingKeys = new string[] {
			"FinancialStatements_ManageCustomStatements",
			"FinancialStatements_AccessRestrictedTransactions",
			"SaveDashboard",
			"FileUpload_AllowFileUpload",
			"Administration_Sync",
			"BudgetingAndForecasting_ManageBudgetsAndForecasts"
		};
		public IList<ProfileSetting> Profiles { get; set; }
		public string Language { get; set; }

		[Newtonsoft.Json.JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
		public int ID { get; set; }
		public string Username { get; set; }
		public string Type { get; set; }
		public string TimeZone { get; set; }
	}

	public class FSAppViewModel: FSAppBaseModel
	{
		public int DatabaseId { get; set; }

		public string QueryJson { get; set; }
		public string QueryViewMetadataJson { get; set; }
		/// <summary>
		/// Starts as a fresh ActionOverrides, so it is not null unless reassigned.
		/// </summary>
		public ActionOverrides ActionMenuOverrides { get; set; } = new ActionOverrides();
		public bool DatabaseIsDesigned { get; set; }
		public DatabaseStatusProperties DatabaseStatusProps { get; set; }
		public string PageTitle { get; set; }
		public bool HasMangeStatementPermission { get; set; }
	}

	public class FSFavouriteUserModel
	{
		[Newtonsoft.Json.JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
		public int UserId { get; set; }
		public string Language { get; set; }
		public string Type { get; set; }
	}

	public class FSAppFavouriteModel : FSAppBaseModel
	{
		public int FavouriteId { get; set; }

		public string ToJson()
		{
			// Serializes the base model's markup and JSON strings together with FavouriteId, using
			// the shared standard settings.
			return Newtonsoft.Json.JsonConvert.SerializeObject(this, Json.StandardJsonSerializerSettings.Settings);
		}
	}
}
