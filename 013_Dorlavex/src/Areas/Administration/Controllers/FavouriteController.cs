/*
 * Admin endpoints for favourites: exporting a posted list of favourite results as a downloadable
 * CSV, a testing page, and a test action that runs one saved favourite's query and reports what
 * came back. Export writes the CSV into the current user's temp folder and returns a
 * FilePathResult, and the [DeleteFile] filter removes that file once the response has been sent.
 * The GET Test builds the standard view with key/value lists of databases, folders and owners. The
 * POST Test runs a debug pass and a timed query, then formats table counts and debug nodes into a
 * tab-indented text block with bold tags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.QueryModels;
using Dorlavex.ViewModels;
using Shared;
using Shared.Extensions;
using Newtonsoft.Json;
using Dorlavex.Query;
using Dorlavex.Query.ExecutionHelper;
using System.Web;
using MODEL = Dorlavex.Models;
using Database = Dorlavex.Models.Master.Database;

namespace Dorlavex.Areas.Administration.Controllers
{
    public class FavouriteController : BaseController
    {
        public FavouriteController(
            IFolderContext folders,
            IDatabaseRepository databaseRepository,
            IGlobalIdentifierLookup globalIdentifierLookup
        )
        {
            Folders = folders;
            DatabaseRepository = databaseRepository;
            GlobalIdentifierLookup = globalIdentifierLookup;
        }

        private IFolderContext Folders { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        // POST: /Administration/Favourite/Export
        [DeleteFile]
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult Export(string json)
        {
            try
            {
                // The timestamp is taken in the current user's time zone, so both file names carry
                // the user's local time formatted as yyyyMMddHHmmss.
                DateTime timestamp = master.User.TimeZoneInfo.DateTimeNowWithTimezone();

                //Need to set the validateInput(false) to avoid errors on encoded query parameters such as %3Cmeta
                List<ExportRow> jsonList = JsonConvert.DeserializeObject<List<ExportRow>>(HttpUtility.UrlDecode(json));
                // An empty list returns a JSON message instead of a file; a missing or null
                // payload throws, and the catch below turns that into ExceptionResult.
                if (jsonList.Count > 0)
                {
                    // The stored file and the download name use different prefixes but share the
                    // same timestamp.
                    string filename = "dorlavex_favourites" + timestamp.ToString("yyyyMMddHHmmss") + ".csv";
                    string filepath = Path.Combine(master.GetTempFilesLocation(master.User.ID), filename);

                    using (StreamWriter sw = new StreamWriter(filepath))
                    {
                        ExportRow tempRow = new ExportRow();
                        String header = "Name, Database, Folders, Owner, Result, Time";
                        // The header names the same six columns, in the same order, that
                        // ExportRow.csvLine writes.
                        sw.WriteLine(header);

                        foreach (ExportRow row in jsonList)
                        {
                            sw.WriteLine(row.csvLine());
                        }

                        sw.Close();
                    }

                    // The file is left on disk here; the [DeleteFile] filter on this action
                    // deletes it after the response is flushed.
                    FilePathResult filePath = new FilePathResult(filepath, "text/csv") { FileDownloadName = "favourites_" + timestamp.ToString("yyyyMMddHHmmss") + ".csv" };
                    return filePath;
                }

                // The removeCsv key carries the localised no-rows message back to the caller.
                return Json(new { removeCsv = Language.ThereAreNoRowsToExport }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        public ActionResult Test()
        {
            // This page needs the Administration_FavouritesTesting permission, while the POST Test
            // below checks only Favourites.
            AppContext.Master.Authorise("Administration_FavouritesTesting");

            StandardViewModel model = new StandardViewModel(AppContext)
            {
                PageTitle = "Favourite Testing",
            };

            var databases = DatabaseRepository
                .GetAllForFavourites()
                .Select(d => new
                {
                    Key = d.ID,
                    Value = d.Title
                });

            model.KeyValues.Add("databases", databases);

            var folders = Folders
                .GetAllForFavourites()
                .Select(f => new
                {
                    Key = f.ID,
                    Value = f.Name
                });

            model.KeyValues.Add("folders", folders);

            // Owner keys are converted to global UserId identifiers rather than sent as raw
            // integer user IDs.
            var owners = AppContext.Master.Users
                .GetAllFavouriteOwners()
                .Select(o => new
                {
                    Key = GlobalIdentifierLookup.ToGlobalId<UserId>(o.ID),
                    Value = o.Name
                });

            model.KeyValues.Add("owners", owners);
            // The bundle names and body classes configure the shared standard view for this page.
            model.ScriptBundleNames.Add("views-administration-favourite-test");
            model.StylesheetBundleNames.Add("administration-favourites");
            model.BodyClasses.Add("loading-overlay");
            model.BodyClasses.Add("flex-fill-with-controls");

            return View(STANDARD_VIEW_NAME, model);
        }

        // POST: /Administration/Favourite/Test
        [HttpPost]
        public JsonResult Test(int? favouriteID)
        {
            try
            {
                Authorise("Favourites");

                // A missing ID is reported with success false instead of throwing.
                if (!favouriteID.HasValue)
                {
                    return Json(new { success = false, message = "No favourite ID provided." });
                }

                // Evaluate the favourite.
                MODEL.Master.Database database = null;
                QueryXml q = null;

                // Single throws when no favourite has this ID, and the outer catch then returns a
                // Fail response.
                MODEL.Master.Favourite favourite = this.master.Favourites.Single(f => f.ID == favouriteID.Value);
                database = favourite.Database;
                q = favourite.QueryXml;

                // Fave tags the query with the favourite's ID and name before it runs.
                q.Fave = new QueryXml.FaveXml() { ID = favourite.ID, Name = favourite.Name };

                // An unavailable database is reported without running any query.
                if (!master.DatabaseIsReady(database))
                {
                    return Json(new { success = false, message = "Database is not available." });
                }

                bool success = false;
                object content = null;
                string failMessage = null;
                int time = 0;

                // Errors while running the query are caught here so the response still reports
                // success false with the error message as content; time stays 0 if Process throws,
                // because it is set only afterwards.
                try
                {
                    // The debug pass runs first and is not timed; the stopwatch covers only
                    // building the DatabaseQuery and its Process call with master.Timeout.
                    var debugHelper = new QueryDebug(AppContext.Master.Query.QueryService, q, database.ID, AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name));
                    debugHelper.Process();
                    Stopwatch sp = Stopwatch.StartNew();
                    DatabaseQuery queryHelper =
                        new DatabaseQuery(AppContext.Master.Query.QueryService, q, database.ID, AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name));
                    queryHelper.Process(master.Timeout);
                    // Elapsed milliseconds are converted to int for the response.
                    time = Convert.ToInt32(sp.ElapsedMilliseconds);

                    var result = queryHelper.Result;

                    StringBuilder details = new StringBuilder();
                    // Each of the Main, Total and Pareto tables adds its column and row counts, or
                    // a "No ..." line when it is null; Pareto is labelled Other.
                    details.Append(result.Main != null
                        ? string.Format("<b>Main Columns Count</b>\n{0}\n\n<b>Main Row Count</b>\n{1}\n\n", result.Main.Columns.Count, result.Main.Rows.Count)
                        : "<b>No Main</b>\n\n");

                    details.Append(result.Total != null
                        ? string.Format("<b>Total Columns Count</b>\n{0}\n\n<b>Total Row Count</b>\n{1}\n\n", result.Total.Columns.Count, result.Total.Rows.Count)
                        : "<b>No Total</b>\n\n");

                    details.Append(result.Pareto != null
                        ? string.Format("<b>Other Columns Count</b>\n{0}\n\n<b>Other Row Count</b>\n{1}\n\n", result.Pareto.Columns.Count, result.Pareto.Rows.Count)
                        : "<b>No Other</b>\n\n");

                    AddDebugInformation(details, debugHelper.Result);

                    content = details.ToString();
                    success = true;
                }
                catch (Exception ex)
                {
                    failMessage = ex.GetMessage(true, true);
                }

                // content holds the failure message when one was set, otherwise the formatted
                // details; id echoes the requested favourite.
                return Json(new { success, content = failMessage ?? content, time, id = favouriteID });
            }
            catch (Exception ex)
            {
                // Failures outside the inner try, such as a missing favourite, return the
                // exception message, any inner exception message and the stack trace.
                return Json(new { success = false, content = "Fail.", message = "Exception\n" + ex.Message + "\nInner Exception\n" + (ex.InnerException != null ? ex.InnerException.Message : "") + "\nStack Trace\n" + ex.StackTrace });
            }
        }

        /// <summary>
        /// Writes each top-level debug node in order, starting at indent 0.
        /// </summary>
        private static void AddDebugInformation(StringBuilder details, QueryDebugResult debugResult)
        {
            foreach (QueryDebugResult.Node evaluationNode in debugResult.Nodes)
            {
                AddNodeInformation(details, evaluationNode);
            }
        }

        /// <summary>
        /// Writes a node's bold title at its indent, then a Section recurses into its children one
        /// tab deeper and a Text writes its lines; any other node type gets only its title. For
        /// example, a Text at indent 1 with content "a\nb" writes "\t&lt;b&gt;Title&lt;/b&gt;",
        /// "\ta", "\tb", then a blank line.
        /// </summary>
        private static void AddNodeInformation(StringBuilder stringBuilder, QueryDebugResult.Node node, int indent = 0)
        {
            stringBuilder.AppendLine(Tabs(indent) + "<b>" + node.Title + "</b>");

            switch (node)
            {
                case QueryDebugResult.Section section:
                    foreach (QueryDebugResult.Node subSection in section.Nodes)
                    {
                        AddNodeInformation(stringBuilder, subSection, indent + 1);
                    }
                    break;
                case QueryDebugResult.Text text:
                    // Listing "\r\n" first means a Windows line ending splits once rather than
                    // leaving an empty line; the prefixed lines are rejoined with
                    // Environment.NewLine.
                    stringBuilder.Append(text.Content.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Select(l => Tabs(indent) + l).Join(Environment.NewLine));
                    stringBuilder.AppendLine();
                    break;
            }

            stringBuilder.AppendLine();
        }

        private static string Tabs(int count)
        {
            return new string('\t', count);
        }
    }
}
