/*
 * MVC controller for dashboard widgets: it clones, deletes, resizes and renders nested widgets.
 * Each changing action loads the widget from master, checks that the dashboard of the widget's
 * line is editable by the signed-in user, applies the change and calls SaveChanges. Failures,
 * including the authorisation exception, are turned into JSON by ExceptionResult. CloneWidget is
 * public and static and takes the master context as an argument, so it can copy a widget onto a
 * given line without a controller instance.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Models.Master;
using Dorlavex.ViewModels;
using Shared;
using System;
using System.Linq;
using System.Web.Mvc;

namespace Dorlavex.Controllers
{
    public class WidgetController : Base2Controller
    {
        public WidgetController(
            ILicenceSettingContext licenceSettingContext,
            IDefinedPeriodContext definedPeriodContext,
            Identity.IGlobalIdentifierLookup globalIdentifierLookup)
        {
            DefinedPeriodContext = definedPeriodContext;
            LicenceSettingContext = licenceSettingContext;
            GlobalIdentifierLookup = globalIdentifierLookup;
        }

        public IDefinedPeriodContext DefinedPeriodContext { get; }
        public ILicenceSettingContext LicenceSettingContext { get; }
        private Identity.IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        /// <summary>
        /// Copies a widget's settings into a new widget on the target line, adds it to master,
        /// saves it and returns the saved entity. With no target line, the copy goes on the source
        /// widget's own line.
        /// </summary>
        public static Widget CloneWidget(DorlavexMaster master, Widget existingWidget, Line line = null)
        {
            var newWidget = new Widget();
            // Grid X and Y positions are copied only when a target line is passed and that line
            // uses Flex display. The null-conditional means a call without a line skips this even
            // if the source line is Flex.
            if (line?.Display == "Flex")
            {
                newWidget.GridXPosition = existingWidget.GridXPosition;
                newWidget.GridYPosition = existingWidget.GridYPosition;
            }
            if (line == null)
            {
                line = existingWidget.Line;
            }

            newWidget.Type = existingWidget.Type;
            newWidget.Line = line;
            newWidget.Name = existingWidget.Name;
            newWidget.Description = existingWidget.Description;
            newWidget.HideSearchBox = existingWidget.HideSearchBox;
            newWidget.IsFilterable = existingWidget.IsFilterable;
            newWidget.IsMinimisedOnOpen = existingWidget.IsMinimisedOnOpen;
            newWidget.LinkToDashboard = existingWidget.LinkToDashboard;
            newWidget.Width = existingWidget.Width;
            newWidget.Height = existingWidget.Height;
            newWidget.DatabaseID = existingWidget.DatabaseID;
            // QueryXml and WidgetXml are assigned, not rebuilt, so the copy gets the same values
            // as the source.
            newWidget.QueryXml = existingWidget.QueryXml;
            newWidget.Url = existingWidget.Url;
            newWidget.ShowUrl = existingWidget.ShowUrl;
            newWidget.RunAs = existingWidget.RunAs;
            newWidget.WidgetXml = existingWidget.WidgetXml;
            newWidget.ModifiedOn = existingWidget.ModifiedOn;
            newWidget.GridHeight = existingWidget.GridHeight;
            newWidget.GridWidth = existingWidget.GridWidth;

            // Set the position to the last widget on this particular line
            newWidget.Position = newWidget.Line.Widgets.Count;

            // Count is read before this Add, so on a line holding 3 widgets the copy gets Position
            // 3. Clone reads the new widget's ID only after SaveChanges.
            master.Widgets.Add(newWidget);
            master.SaveChanges();
            return newWidget;
        }

        [HttpPost]
        public JsonResult Clone(int id)
        {
            try
            {
                // A missing widget returns a plain JSON error message instead of going through
                // ExceptionResult.
                var existingWidget = master.Widgets.SingleOrDefault(w => w.ID == id);
                if (existingWidget == null)
                    return Json(new { error = "Widget does not exist to clone." });
                // The authorisation failure is thrown so that the catch reports it through
                // ExceptionResult like any other error.
                if (!existingWidget.Line.Dashboard.IsEditable(master.User))
                    throw new Exception(Dorlavex.MultiLingual.LanguageResources.Language.YouAreNotAuthorised);

                var newWidget = CloneWidget(master, existingWidget);
                return Json(new { id = newWidget.ID, type = newWidget.Type });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpPost]
        public JsonResult Delete(int id)
        {
            try
            {
                // The widget is removed only if the signed-in user may edit its dashboard.
                var widget = master.Widgets.Find(id);
                if (!widget.Line.Dashboard.IsEditable(master.User))
                    throw new Exception(Dorlavex.MultiLingual.LanguageResources.Language.YouAreNotAuthorised);
                master.Widgets.Remove(widget);
                master.SaveChanges();
                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpPost]
        public ActionResult Nested(WidgetViewModel model, DateTime? widgetModifiedOn, bool? isPreview)
        {
            // Nested renders a partial view from the posted model. ViewBag tells the view whether
            // the viewer is signed out, whether this is a preview, and which modified time to use.
            ViewBag.IsExternalView = !IsUserSignedIn;
            ViewBag.IsPreview = isPreview == true;
            ViewBag.Master = master;
            ViewBag.AppContext = AppContext;
            // When no modified time is posted, the current UTC time is used.
            ViewBag.WidgetModifiedOn = widgetModifiedOn ?? DateTime.UtcNow;

            return PartialView(model);
        }

        [HttpPost]
        public JsonResult Resize(int id, int width, int height)
        {
            try
            {
                // Resize uses the same editability check as Delete before it stores the new width
                // and height.
                var widget = master.Widgets.Find(id);
                if (!widget.Line.Dashboard.IsEditable(master.User))
                    throw new Exception(Dorlavex.MultiLingual.LanguageResources.Language.YouAreNotAuthorised);
                widget.Width = width;
                widget.Height = height;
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
