/*
 * Handles the JSON endpoints behind defined-period administration for a database: adding a preset
 * period, checking whether a name is taken, deleting periods, fetching one, listing them in a grid
 * and saving a new or edited one. Every action first calls Authorise with the Databases area. In
 * all actions but Grid, any exception, including one from authorisation, is turned into an error
 * JSON result by the catch. Delete is the only action that touches user settings: it moves each
 * user's default period off a period before removing that period.
 */
using Dorlavex.Controllers;
using Dorlavex.Extensions;
using Dorlavex.Identity;
using Dorlavex.Master.Extensions.Models;
using Dorlavex.Master.Helpers.DefinedPeriod;
using Dorlavex.Master.Models;
using Dorlavex.Models.Mappers;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Query.Extensions;
using Shared.Web;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using DefinedPeriod = Dorlavex.Master.Models.DefinedPeriod;

namespace Dorlavex.Areas.Administration.Controllers
{
    public class PeriodController : BaseController
    {
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        public PeriodController(IGlobalIdentifierLookup globalIdentifierLookup)
        {
            GlobalIdentifierLookup = globalIdentifierLookup;
        }

        [HttpPost]
        [Dorlavex.Security.AntiForgery.DorlavexAntiForgery]
        public JsonResult Add(int databaseID, string period)
        {
            try
            {
                Authorise("Databases");

                DefinedPeriod newperiod;

                // Only these five preset names are accepted. Any other value, including null,
                // returns an invalid result for the period field without creating anything.
                switch (period)
                {
                    case "Rolling12Months":
                        newperiod = DefinedPeriodHelpers.CreateRolling12Months(databaseID);
                        break;

                    case "CurrentMonth":
                        newperiod = DefinedPeriodHelpers.CreateCurrentMonth(databaseID);
                        break;

                    case "PreviousMonth":
                        newperiod = DefinedPeriodHelpers.CreatePreviousMonth(databaseID);
                        break;

                    case "Last3Months":
                        newperiod = DefinedPeriodHelpers.CreateLast3Months(databaseID);
                        break;

                    case "YearToDate":
                        newperiod = DefinedPeriodHelpers.CreateYearToDate(databaseID);
                        break;

                    default:
                        return InvalidResult("period", Language.Invalid);
                }

                // The preset's generated name is checked for use before anything is created, and a
                // hit returns an invalid result instead of a second period.
                if (AppContext.Master.DefinedPeriods.IsDatabaseDefinedPeriodNameUsedExcludingID(newperiod.Name, databaseID))
                {
                    return InvalidResult("period", Language.NameIsUsedByAnotherDefinedPeriod);
                }

                AppContext.Master.DefinedPeriods.Create(newperiod);

                return Json(new OK());
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpGet]
        public JsonResult CheckName(int id, int databaseID, string name)
        {
            try
            {
                Authorise("Databases");

                var exists = AppContext.Master.DefinedPeriods.IsDatabaseDefinedPeriodNameUsed(name, databaseID, id);

                // The result is returned as Data<bool>, and AllowGet is needed because MVC blocks
                // JSON responses to GET requests by default.
                return Json(new Data<bool>(exists), JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpPost]
        [Dorlavex.Security.AntiForgery.DorlavexAntiForgery]
        public JsonResult Delete(List<int> periods)
        {
            try
            {
                Authorise("Databases");

                // A null list is reported as invalid, while an empty list does nothing and returns
                // OK.
                if (periods == null)
                {
                    return InvalidResult("Name", Language.NoIDsPassedToController);
                }

                foreach (var periodId in periods)
                {
                    // Zero means no replacement was found, and it stays zero when the database has
                    // no other periods.
                    var newDefaultPeriodId = 0;
                    var deletingPeriod = AppContext.Master.DefinedPeriods.GetByID(periodId);
                    var allPeriods = AppContext.Master.DefinedPeriods.GetOtherPeriodsForDatabase(deletingPeriod.DatabaseID, deletingPeriod.ID).ToList();

                    // The replacement default is the first other period of the same period type,
                    // or else the first other period of any type. Example: deleting period 7 of
                    // type 2 with others [5 type 1, 9 type 2] picks 9; with only [5 type 1] it
                    // picks 5.
                    foreach (var p in allPeriods)
                    {
                        if (p.PeriodTypeID == deletingPeriod.PeriodTypeID)
                        {
                            newDefaultPeriodId = p.ID;
                            break;
                        }
                    }
                    if (newDefaultPeriodId == 0 && allPeriods.Any())
                    {
                        //If there's no more periods of the same type in the database, set to the first period from the whole list
                        newDefaultPeriodId = allPeriods.First().ID;
                    }

                    // Every user database entry whose default is the deleted period is moved to
                    // the replacement, or removed when there is none.
                    var periodDefaults = master.UserDatabases.Where(ud => ud.DefaultPeriodID == periodId);
                    foreach (var userDefaultPeriod in periodDefaults)
                    {
                        //If there's no new default period, remove the user database entry
                        if (newDefaultPeriodId == 0)
                        {
                            master.UserDatabases.Remove(userDefaultPeriod);
                        }
                        else
                        {
                            userDefaultPeriod.DefaultPeriodID = newDefaultPeriodId;
                        }
                    }

                    // User changes are saved before the period is deleted, so references to it are
                    // moved or removed before it goes. Each period in the list is handled and
                    // saved in turn.
                    master.SaveChanges();

                    //Delete the period
                    AppContext.Master.DefinedPeriods.Delete(deletingPeriod.ID);
                }

                return Json(new OK());
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpGet]
        [Dorlavex.Controllers.API.PascalCasing]
        public JsonNetResult Fetch(int id)
        {
            try
            {
                Authorise("Databases");

                // The stored period is mapped to its web API shape using the global identifier
                // lookup before it is serialised.
                var definedPeriod = DefinedPeriodMapper.ModelToWebApi(AppContext.Master.DefinedPeriods.GetByID(id), GlobalIdentifierLookup);

                var json = JsonNetResult.Json(definedPeriod);
                // Swapping in the default contract resolver serialises property names as declared,
                // which matches the PascalCasing attribute on this action.
                json.Settings.ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver();

                return json;
            }
            catch (Exception ex)
            {
                return ExceptionJsonNetResult(ex);
            }
        }

        [HttpPost]
        public JsonResult Grid(Dorlavex.Extensions.Table.Request request, int databaseID, string type)
        {
            Authorise("Databases");

            var db = master.Databases.Find(databaseID);
            // The database's metadata, looked up by its name, is needed to resolve each period's
            // type and its period text.
            var metadata = AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(db.Name);

            // Create DataTable that is then loaded into the Dorlavex.Table component.
            var dataTable = new DataTable();
            dataTable.Columns.Add("ID", typeof(int));
            dataTable.Columns.Add("Name", typeof(string));
            dataTable.Columns.Add("Type", typeof(string));
            dataTable.Columns.Add("Period", typeof(string));

            foreach (var p in AppContext.Master.DefinedPeriods.GetAllForDatabase(databaseID))
            {
                var pType = p.GetPeriodType(metadata);
                // A non-empty type filter keeps only periods whose type name contains it. Periods
                // whose type cannot be resolved are dropped when filtering and shown as
                // Unavailable otherwise.
                if (!string.IsNullOrEmpty(type) && (pType == null || !pType.Name.Contains(type)))
                {
                    continue;
                }

                var row = dataTable.NewRow();
                row["ID"] = p.ID;
                row["Name"] = p.Name;
                row["Type"] = pType == null ? Language.Unavailable : pType.Name;
                // The period text depends on the metadata and on the user's date as given by
                // GetUserDate.
                row["Period"] = pType == null ? Language.Unavailable : p.TranslatedPeriodText(metadata, master.User.GetUserDate());

                dataTable.Rows.Add(row);
            }

            var table = new Dorlavex.Extensions.Table(dataTable)
            {
                KeyField = "ID"
            };

            // ID stays in the table as the key field and as the link's data-id, but its column is
            // hidden.
            table.Columns.Single(c => c.Name == "ID").IsVisible = false;
            table.Columns.Single(c => c.Name == "Name").Formatter = (row, _name) =>
            {
                // The name is HTML-encoded before it goes into the link markup. A row whose Type
                // cell holds the Unavailable text gets the error class on its link, and RowCss
                // below applies the same test to the whole row.
                var encodedName = System.Web.HttpUtility.HtmlEncode((string)row["Name"]);
                return ((string)row["Type"] == Language.Unavailable)
                    ? $"<a class = 'error' data-id='{(int)row["ID"]}'>{encodedName}</a>"
                    : $"<a data-id='{(int)row["ID"]}'>{encodedName}</a>";
            };
            table.Columns.Single(c => c.Name == "Name").Title = Language.Name;
            table.Columns.Single(c => c.Name == "Type").Title = Language.Type;
            table.Columns.Single(c => c.Name == "Period").Title = Language.Period;

            table.RowCss = (row) => ((string)row["Type"] == Language.Unavailable) ? "error" : "";

            return Json(table.Process(dataTable, request));
        }

        [HttpPost]
        [Dorlavex.Security.AntiForgery.DorlavexAntiForgery]
        public JsonResult Save(Dorlavex.Models.WebApi.DefinedPeriod period)
        {
            try
            {
                Authorise("Databases");

                var definedPeriod = DefinedPeriodMapper.WebApiToModel(period, GlobalIdentifierLookup);

                // An empty name, or one that contains a single quote, is refused with a
                // field-level invalid result.
                if (string.IsNullOrEmpty(period.Name))
                {
                    return InvalidResult("Name", Language.EnterAName);
                }

                if (period.Name.Contains("'"))
                {
                    return InvalidResult("Name", Language.NameCannotContainASingleQuote);
                }

                // ID 0 marks a new period, which is created and then read back by database and
                // name so the response carries the stored record. Otherwise the period is updated
                // and only its ID is returned.
                if (period.ID == 0)
                {
                    AppContext.Master.DefinedPeriods.Create(definedPeriod);
                    return Json(AppContext.Master.DefinedPeriods.FindByDatabaseIDAndName(definedPeriod.DatabaseID, definedPeriod.Name));
                }

                AppContext.Master.DefinedPeriods.Update(definedPeriod);

                return Json(new ID<int>(definedPeriod.ID));
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }
    }
}
