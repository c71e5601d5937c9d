/*
 * JSON endpoints list, add, edit and delete one user's settings, and each of them calls the
 * settings authoriser first. The posted global user identifier is turned into a local user ID
 * through the injected lookup before the user is loaded. Delete and Save turn exceptions into
 * error JSON through ExceptionResult, while Grid lets them propagate. Save keeps setting names
 * unique per user, ignoring case.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using Dorlavex.Extensions;
using Dorlavex.Identity;
using Dorlavex.Master.Authorisers;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Security.AntiForgery;

namespace Dorlavex.Areas.Administration.Controllers
{
	public class UserSettingsController : BaseController
	{
		public UserSettingsController(IGlobalIdentifierLookup globalIdentifierLookup) 
		{ 
			GlobalIdentifierLookup = globalIdentifierLookup;
		}

		private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }
		
		[HttpPost, DorlavexAntiForgery]
		public JsonResult Delete(List<int> settings, GlobalIdentifier userID)
		{
			try
			{
				AppContext.Master.SettingsAuthoriser.Authorise();

				UserId localUserID = LookupUserId(userID, GlobalIdentifierLookup);
				var user = master.Users.Find(localUserID.Value);

				foreach (var setting in settings)
				{
					// Single throws for an ID that is not one of this user's settings, or a null
					// list throws in foreach. Either way SaveChanges is never reached, so nothing
					// from the request is stored.
					master.Settings.Remove(user.Settings.Single(uc => uc.ID == setting));
				}
				master.SaveChanges();

				return Json(new { });
			}
			catch (System.Exception ex)
			{
				return ExceptionResult(ex);
			}
		}

		[HttpPost]
		public JsonResult Grid(Extensions.Table.Request request, GlobalIdentifier userID)
		{ 
			AppContext.Master.SettingsAuthoriser.Authorise();

			UserId localUserID = LookupUserId(userID, GlobalIdentifierLookup);
			var user = master.Users.Find(localUserID.Value);

			var data = new System.Data.DataTable();
			data.Columns.Add("ID", typeof(int));
			data.Columns.Add("Name", typeof(string));
			data.Columns.Add("Value", typeof(string));

			// Settings on the hidden list are never shown, matched ignoring case.
			foreach (var s in user.Settings
							.Where((s) => (s.UserID == user.ID && !Dorlavex.Master.Constants.UserSettings.HiddenSettings
								.Any((hs) => hs.Equals(s.Name, System.StringComparison.OrdinalIgnoreCase)))))
			{
				var row = data.NewRow();
				row["ID"] = s.ID;
				row["Name"] = s.Name;
				row["Value"] = s.Value;
				data.Rows.Add(row);
			}

			if (string.IsNullOrEmpty(request.SortColumn))
			{
				request.SortColumn = "Name";
			}

			var dataTable = new Extensions.Table(data) { KeyField = "ID" };

			// The name is HTML-encoded before it is wrapped in the anchor, so markup in a setting
			// name shows as text.
			dataTable.Columns.Single((c) => c.Name == "Name").Formatter = (row, name) => string.Format("<a>{0}</a>", Server.HtmlEncode((string)row["Name"]));
			dataTable.Columns.Single((c)=>c.Name== "ID").IsVisible			= false;
			dataTable.Columns.Single((c) => c.Name == "Name").Title			= Language.Title;
			dataTable.Columns.Single((c) => c.Name == "Value").Title		= Language.Value;
			
			return Json(dataTable.Process(data, request));
		}

		public class ApiSetting
		{
			public GlobalIdentifier UserID { get; set; }

			public int ID { get; set; }

			public string Name { get; set; }

			public string Value { get; set; }
		}

		

		/// <summary>
		/// Builds a detached Setting carrying the local user ID; an ID of 0 tells Save to insert.
		/// </summary>
		public Setting ApiSettingToSetting(ApiSetting saveableSetting)
		{
			UserId localUserID = LookupUserId(saveableSetting.UserID, GlobalIdentifierLookup);

			var setting = new Setting
			{
				UserID = localUserID.Value,
				ID = saveableSetting.ID,
				Name = saveableSetting.Name,
				Value = saveableSetting.Value
			};

			return setting;
		}

		[HttpPost, DorlavexAntiForgery]
		public JsonResult Save(ApiSetting config)
		{
			try
			{
				AppContext.Master.SettingsAuthoriser.Authorise();

				var setting = ApiSettingToSetting(config);
				var user = master.Users.Find(setting.UserID.Value);

				if (setting.ID == 0)
				{
					// Lower-cased comparison, so "Theme" and "theme" count as the same name.
					if (user.Settings.Any((uc) => uc.Name.ToLower() == setting.Name.ToLower()))
					{
						return InvalidResult("Name", Language.NameMustBeUnique);
					}

					master.Settings.Add(setting);
				}
				else
				{
					// The untracked check requires the posted ID to belong to this same user. An
					// ID from another user's setting throws and comes back as an error.
					var settingID = setting.ID;
					var settingUserID = setting.UserID;
					if (!master.Settings.AsNoTracking().Any((s) => s.ID == settingID && s.UserID == settingUserID))
					{
						throw new System.InvalidOperationException();
					}

					master.Settings.Attach(setting);

					// Excluding its own ID lets a setting be renamed to a different case of its
					// current name. Returning here skips SaveChanges.
					if (user.Settings.Any((uc) => uc.Name.ToLower() == setting.Name.ToLower() && uc.ID != setting.ID))
					{
						return InvalidResult("Name", Language.NameMustBeUnique);
					}

					// Modified on the whole entity makes SaveChanges write every posted column.
					master.Entry(setting).State = System.Data.Entity.EntityState.Modified;
				}

				master.SaveChanges();

				return Json(new { });
			}
			catch (System.Exception ex)
			{
				return ExceptionResult(ex);
			}
		}
	}
}
