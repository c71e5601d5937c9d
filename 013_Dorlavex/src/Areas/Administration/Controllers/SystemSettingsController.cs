/*
 * Backs the administration grid of system-wide settings, meaning those with neither a user nor a
 * database, through JSON endpoints that list, save and delete them. Every endpoint first requires
 * the settings profile through the settings authoriser. Grid copies the visible system settings
 * into a DataTable and hands it, with the request's paging and sorting, to the shared Table
 * helper. Save requires a non-empty name that is unique among system settings and, for the
 * database prefix setting, rejects values containing disallowed characters before committing.
 * Delete removes the listed IDs in one save, and both Save and Delete turn any exception into an
 * ExceptionResult.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using Dorlavex.Extensions;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual;
using Dorlavex.Security.AntiForgery;
using LanguageResources = Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Areas.Administration.Controllers
{
    public class SystemSettingsController : BaseController
    {
        [HttpPost]
        [DorlavexAntiForgery]
        public JsonResult Delete(System.Collections.Generic.List<int> settings)
        {
            try
            {
                // Deleting system settings is the same as modifying a system setting, so the user must have the permission to modify system settings
                AppContext.Master.SettingsAuthoriser.AuthoriseUserHasSettingsProfile();

                // Removals are only staged here and committed by a single SaveChanges. If any ID
                // matches no setting, Single throws before the save, and none of the listed
                // settings is deleted.
                foreach (var setting in settings)
                {
                    var existingSetting = master.Settings.Single(s => s.ID == setting);
                    master.Settings.Remove(existingSetting);
                }

                master.SaveChanges();

                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpPost]
        public JsonResult Grid(Dorlavex.Extensions.Table.Request request)
        {
            // Accessing system settings is the same as modifying a system setting, so the user must have the permission to modify system settings
            AppContext.Master.SettingsAuthoriser.AuthoriseUserHasSettingsProfile();

            DataTable dt = new DataTable();
            dt.Columns.Add("ID", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Value", typeof(string));

            // Only system-level settings are listed, and names on the hidden list are left out in
            // any letter case.
            foreach (var setting in master.Settings.Where(s => (s.UserID == null) && (s.DatabaseID == null) && !Dorlavex.Master.Constants.SystemSettings.HiddenSystemSettings.Any(hs => hs.Equals(s.Name, StringComparison.OrdinalIgnoreCase))))
            {
                var dr = dt.NewRow();

                dr["ID"] = setting.ID;
                dr["Name"] = setting.Name;
                dr["Value"] = setting.Value;

                dt.Rows.Add(dr);
            }

            if (String.IsNullOrEmpty(request.SortColumn))
                request.SortColumn = "Name";  //required for the grid to display correctly

            var table = new Dorlavex.Extensions.Table(dt) { KeyField = "ID" };

            // ID is hidden from display but stays in the table as its key field.
            table.Columns.Single(c => c.Name == "ID").IsVisible = false;

            table.Columns.Single(c => c.Name == "Name").Title = LanguageResources.Language.Name;
            table.Columns.Single(c => c.Name == "Value").Title = LanguageResources.Language.Value;
            // The name is HTML-encoded before it is wrapped in the anchor, so any markup in a
            // setting name shows as plain text.
            table.Columns.Single(c => c.Name == "Name").Formatter = (DataRow row, string _name) =>
            {
                return "<a>" + HttpUtility.HtmlEncode((string)row["Name"]) + "</a>";
            };

            return Json(table.Process(dt, request));
        }

        [HttpPost]
        [DorlavexAntiForgery]
        public JsonResult Save(int ID, string value, string name)
        {
            try
            {
                // Saving system settings is the same as modifying a system setting, so the user must have the permission to modify system settings
                AppContext.Master.SettingsAuthoriser.AuthoriseUserHasSettingsProfile();

                if (name.Length == 0)
                    return InvalidResult("Name", LanguageResources.Language.EnterAName);

                Setting setting = null;
                if (ID != 0)
                {
                    // When editing, the setting itself is excluded, so saving it under its own
                    // unchanged name does not count as a duplicate.
                    if (master.Settings.Count(s => s.Name == name && (s.UserID == null) && (s.DatabaseID == null) && s.ID != ID) != 0)
                        return InvalidResult("Name", LanguageResources.Language.NameMustBeUnique);

                    setting = master.Settings.SingleOrDefault(s => s.ID == ID);
                    setting.Name = name;
                    setting.Value = value;

                }
                else
                {
                    if (master.Settings.Count(s => s.Name == name && (s.UserID == null) && (s.DatabaseID == null)) != 0)
                        return InvalidResult("Name", LanguageResources.Language.NameMustBeUnique);

                    setting = new Setting() { Name = name, Value = value };
                    master.Settings.Add(setting);
                }

                // Names are compared in lower case, so any casing of databaseprefix is validated.
                // Throwing here skips SaveChanges, and the catch returns the error instead.
                if (setting.Name.ToLower() == "databaseprefix")
                {
                    // Harmonise the checking of database prefixes to take into account special characters.
                    var invalidCharacters = ParseDatabasePrefix(setting.Value);

                    if (invalidCharacters.Length > 0)
                    {
                        throw new Exception(string.Format(LanguageResources.Language.TheDatabasePrefixContainsInvalidCharacters, invalidCharacters));
                    }
                }

                master.SaveChanges();

                return Json(new { });
            }
            catch(Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Returns each disallowed character found in the prefix followed by a space, in the order
        /// of the array below, or an empty string when none occur. For example, "my_db@x" gives "_
        /// @ ".
        /// </summary>
        private static string ParseDatabasePrefix(string databasePrefix)
        {
            var illegalCharactersFound = new StringBuilder();
            // Setup the array we're going to parse our prefix against.
            var disallowedCharacters = new[] { ",", "'", "\"", "?", "%", "~", "#", "&", "_", "*", "@" };

            foreach (var illegalCharacter in disallowedCharacters)
            {
                if (databasePrefix.Contains(illegalCharacter))
                {
                    illegalCharactersFound.AppendFormat("{0} ", illegalCharacter);
                }
            }

            return illegalCharactersFound.ToString();
        }
    }
}
