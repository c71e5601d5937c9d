/*
 * Handles uploads, HTML rendering and runs for one export or custom action identified by id, all
 * through the shared master and AppContext of Base2Controller. File stores an uploaded file in
 * that action's file folder. Html checks that the signed-in user has the export and lists the
 * properties of a chosen dimension for the partial view. Run starts logging for the action, then
 * runs it either against a query built from queryXml or directly with the given values, and
 * reports failures as JSON.
 */
using Dorlavex.Models.CustomActions;
using Dorlavex.Models.Master;
using Dorlavex.Database.Metadata;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Dorlavex.QueryModels;
using Dorlavex.Master.Settings.TypedValues;
using Dorlavex.Master.Exceptions;
using Dorlavex.Master.Loggers.CustomActions;
using NLog;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Controllers
{
    public class ExportController : Base2Controller
    {
        [HttpPut]
        public string File(int id, HttpPostedFileBase file)
        {
            try
            {
                // An empty or missing upload is routed through the same catch block as a save
                // failure, so it is logged and answered with a 400 like any other error.
                if (file == null || file.ContentLength == 0)
                {
                    throw new Exception(Language.NoFileChosen);
                }

                file.SaveAs(UploadFileLocation(id, file.FileName));
                // A null body with the default status signals success; only the error path returns
                // text.
                return null;
            }
            catch (Exception exception)
            {
                var errorDescription = "Exception: " + exception.Message;
                // Only one level of inner exception is added; deeper causes are not included in
                // the message.
                if (exception.InnerException != null)
                {
                    errorDescription += "\nInner Exception: " + exception.InnerException.Message;
                }

                master.LogError(master.User.Username, "Export File Upload", errorDescription);

                Response.StatusCode = 400;
                Response.ContentType = "text/plain";

                return errorDescription;
            }
        }

        [HttpGet]
        public ActionResult Html(int id, int databaseID, string dimensionName)
        {
            var user = master.User;

            // Access requires exactly one matching export, so zero matches and duplicate IDs both
            // fail here before Single could throw its own error.
            if (user.Exports.Count(ex => ex.ID == id) != 1)
            {
                throw new Exception("User Does Not Have Access to this Export");
            }

            var export = user.Exports.Single(ex => ex.ID == id);
            var propertyNames = new List<string>();

            // databaseID is only looked up when a dimension name is given; with no dimension the
            // view gets an empty property list.
            if (!string.IsNullOrEmpty(dimensionName))
            {
                var database = master.Databases.Single(d => d.ID == databaseID);
                // Single throws if the cached metadata has no dimension with that name, or more
                // than one.
                var dimension = this.AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(database.Name).Dimensions.Single(d => d.Name == dimensionName);
                foreach (Property property in dimension.Properties)
                {
                    propertyNames.Add(property.Name);
                }
            }
            
            ViewBag.Properties = propertyNames;
            ViewBag.AppContext = this.AppContext;

            return PartialView(export);
        }

        [HttpPost]
        public JsonResult Run(int id, int databaseID, Dictionary<string, string> values, QueryXml queryXml)
        {
            try
            {
                var database = master.Databases.Find(databaseID);
                var now = AppContext.Master.DateTimeNowForCurrentUser();

                // Logging starts before the scope below is pushed, so this first entry does not
                // carry the customActionID property.
                AppContext.Master.CustomActions.LogStart(id, CustomActionTrigger.QueryScreen);
                // NLog's scope property is removed when the using block ends, so only log events
                // written during the run are tagged.
                using (ScopeContext.PushProperty("customActionID", AppContext.Master.CustomActions.GetRunLoggingMDLC(id, false, false, default)))
                {
                    if (queryXml != null)
                    {
                        var queryData = new CustomActionDatabaseQuery(AppContext.Master, master, AppContext.Cache, database, queryXml, now);
                        AppContext.Master.CustomActions.RunFromQuery(id, databaseID, values, queryData);
                    }
                    else
                    {
                        AppContext.Master.CustomActions.Run(id, databaseID, values);
                    }
                }
                
                return Json(new CustomActionRunCompleteJson());
            }
            catch (Exception ex)
            {
                // Failures that name entity codes return those codes as JSON instead of the
                // general exception result.
                if (ex is QueryCustomActionException qcaEx && qcaEx.ErrorEntityCodes.Any())
                {
                    return Json(new QueryCustomActionErrorEntitiesJson(qcaEx.ErrorEntityCodes.Select(e => e.Item1)));
                }

                return ExceptionResult(ex, "CUSTOM ACTION");
            }
        }

        private string UploadFileLocation(int integrationID, string fileName)
        {
            // Path.GetFileName keeps only the last component of the client-supplied name, so any
            // directory part is dropped before it is combined with the action's folder.
            return Path.Combine(AppContext.Master.CustomActions.GetFilesAbsolutePath(integrationID), Path.GetFileName(fileName));
        }
    }
}
