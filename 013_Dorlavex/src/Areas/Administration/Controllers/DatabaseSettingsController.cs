/*
 * Superuser-only JSON endpoints for the name/value settings attached to a database in the master
 * store: a grid feed, a save that creates or updates, and a bulk delete. Each endpoint calls
 * AuthoriseSuperuser before touching data. Save and Delete wrap their work in try/catch and turn
 * failures into ExceptionResult, but Grid has no such wrapper. Setting names are kept unique
 * within a database, compared without regard to case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web.Mvc;
using Dorlavex.Extensions;
using Dorlavex.Master.Constants;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Security.AntiForgery;

namespace Dorlavex.Areas.Administration.Controllers
{
    public class DatabaseSettingsController : BaseController
    {
        // POST: /Administration/DatabaseSettings/Delete
        [HttpPost]
        [DorlavexAntiForgery]
        public JsonResult Delete(List<int> settings)
        {
            try
            {
                AppContext.Master.AuthoriseSuperuser();

                // Each ID is resolved with Find and the whole set is removed in one RemoveRange,
                // so all removals are committed together by the single SaveChanges that follows.
                master.Settings.RemoveRange(settings.Select(id => master.Settings.Find(id)));
                master.SaveChanges();

                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        // POST: /Administration/DatabaseSettings/Grid
        [HttpPost]
        public JsonResult Grid(Extensions.Table.Request request, int databaseID)
        {
            AppContext.Master.AuthoriseSuperuser();

            var db = master.Databases.Find(databaseID);

            DataTable table = new DataTable();
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Value", typeof(string));

            // Settings whose names appear in DatabaseSettings.s_hiddenSettings, compared ignoring
            // case, are left out of the table and never reach the grid.
            foreach (Setting setting in db.Settings.Where(s => !DatabaseSettings.s_hiddenSettings.Any(hs => hs.Equals(s.Name, StringComparison.OrdinalIgnoreCase))))
            {
                DataRow row = table.NewRow();

                row["ID"] = setting.ID;
                row["Name"] = setting.Name;
                row["Value"] = setting.Value;

                table.Rows.Add(row);
            }

            // With no sort column in the request, the grid sorts by Name.
            request.SortColumn = String.IsNullOrEmpty(request.SortColumn) ? "Name" : request.SortColumn;

            // KeyField ID identifies rows for the grid; the ID column is hidden below but stays in
            // the data.
            var g = new Dorlavex.Extensions.Table(table, false) { KeyField = "ID" };

            g.Columns.Single(c => c.Name == "Name").Formatter = (row, cellData) =>
            {
                // The name is HTML-encoded before it is wrapped in an anchor, because the
                // formatter returns raw markup.
                return "<a>" + Server.HtmlEncode((string)row["Name"]) + "</a>";
            };

            g.Columns.Single(c => c.Name == "ID").IsVisible = false;
            g.Columns.Single(c => c.Name == "Name").Title = Language.Title;
            g.Columns.Single(c => c.Name == "Value").Title = Language.Value;

            return Json(g.Process(table, request));
        }


        // POST: /Administration/DatabaseSettings/Save
        [HttpPost]
        [DorlavexAntiForgery]
        public JsonResult Save(Setting setting)
        {
            try
            {
                AppContext.Master.AuthoriseSuperuser();

                // The parent database is loaded so uniqueness is checked only among its own
                // settings; a posted setting with no DatabaseID makes .Value throw, which the
                // catch turns into ExceptionResult.
                var db = master.Databases.Find(setting.DatabaseID.Value);
                // An ID of 0 marks a new setting; any other ID updates the existing row with that
                // key.
                if (setting.ID == 0)
                {
                    // SAVE NEW
                    if (db.Settings.Any(uc => String.Equals(uc.Name, setting.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        return InvalidResult("Name", Language.NameMustBeUnique);
                    }

                    master.Settings.Add(setting);
                }
                else
                {
                    // SAVE EXISTING
                    master.Settings.Attach(setting);

                    // The setting's own row is excluded, so saving ID 7 under the name it already
                    // has passes, while taking another row's name in any casing fails.
                    if (db.Settings.Any(uc => uc.ID != setting.ID && String.Equals(uc.Name, setting.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        return InvalidResult("Name", Language.NameMustBeUnique);
                    }
                    // Marking the attached entity Modified makes SaveChanges write every column
                    // from the posted values.
                    master.Entry(setting).State = EntityState.Modified;
                }

                master.SaveChanges();

                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }
    }
}
