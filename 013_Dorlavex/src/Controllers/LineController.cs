/*
 * Serves JSON endpoints that clone, delete, fetch, create or edit a dashboard line. Each action
 * finds the line in the master context and checks the owning dashboard's edit or view permission
 * for the current user. It then changes the entities and saves. Any exception becomes a JSON error
 * through ExceptionResult.
 */
using System;
using System.Linq;

using System.Web.Mvc;
using Dorlavex.Database;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Models.Master;

namespace Dorlavex.Controllers
{
	public class LineController : BaseController
	{
		[HttpPost]
		public JsonResult Clone(int id)
		{
			try
			{
				var line = master.Lines.Find(id);

				// A missing line gets a plain error object rather than going through
				// ExceptionResult.
				if (line == null)
				{
					return Json(new { error = "Line does not exist to clone." });
				}

				if (!line.Dashboard.IsEditable(master.User))
				{
					throw new Exception(Language.YouAreNotAuthorised);
				}

				var newline = new Line()
				{
					DashboardID = line.DashboardID,
					Description = line.Description,
					Display = line.Display,
					Name = line.Name
				};

				master.Lines.Add(newline);
				// Saving before the widget loop stores the new line first, so each cloned widget
				// is attached to a line that already exists in the database.
				master.SaveChanges();

				// Widgets are cloned in Position order, and ToList materialises the source list so
				// adding clones does not disturb the enumeration.
				foreach (var widget in line.Widgets.OrderBy(w => w.Position).ToList())
				{
					WidgetController.CloneWidget(master, widget, newline);
				}

				master.SaveChanges();

				// The new widget IDs come back in Position order, the same order they were cloned
				// in.
				return Json(new
				{
					newline.ID,
					WidgetIDs = newline.Widgets.OrderBy(w => w.Position).Select(w => w.ID)
				});

			}
			catch (Exception e)
			{
				return ExceptionResult(e);
			}
		}

		[HttpPost]
		public JsonResult Delete(int id)
		{
			try
			{
				var line = master.Lines.Find(id);

				if (!line.Dashboard.IsEditable(master.User))
				{
					throw new Exception(Language.YouAreNotAuthorised);
				}

				// The line leaves the dashboard's sequence before it is removed, and the remaining
				// lines are repositioned afterwards; one SaveChanges commits all of it.
				var d = line.Dashboard;
				d.RemoveFromSequence(line);
				master.Lines.Remove(line);
				d.RepositionLines();
				master.SaveChanges();

				return Json(new { success = true });
			}
			catch (Exception e)
			{
				return ExceptionResult(e);
			}
		}

		[HttpGet]
		public JsonResult Fetch(int ID)
		{
			try
			{
				var line = master.Lines.Find(ID);

				if (line == null)
				{
					throw new Exception(Language.LineDoesNotExist);
				}
				if (!line.Dashboard.IsAuthorised(master.User))
				{
					throw new Exception(Language.YouAreNotAuthorisedToViewThisLine);
				}

				var model = new Model
				{
					ID = line.ID,
					DashboardID = line.DashboardID,
					Name = line.Name,
					Description = line.Description,
					Position = line.Position,
					Display = line.Display
				};

				// AllowGet is needed because MVC refuses JSON responses to GET requests by
				// default.
				return Json(model, JsonRequestBehavior.AllowGet);
			}
			catch (Exception e)
			{
				return ExceptionResult(e);
			}
		}

		[HttpPost]
		public JsonResult Save(Model model)
		{
			try
			{
				Line line;

				// An ID of zero creates a new line on the given dashboard, and any other ID edits
				// an existing line.
				if (model.ID == 0)
				{
					if (model.DashboardID == 0)
					{
						throw new Exception(Language.DashboardIDNotProvided);
					}
					if (!master.Dashboards.Any(d => d.ID == model.DashboardID))
					{
						throw new Exception(Language.DashboardDoesNotExist);
					}

					var d = master.Dashboards.Find(model.DashboardID);

					if (!d.IsEditable(master.User))
					{
						throw new Exception(Language.YouAreNotAuthorised);
					}

					// The new line goes after the existing ones: with three lines on the
					// dashboard, it gets Position 3.
					int noOfLines = d.Lines.Count;

					line = new Line() {
						DashboardID = model.DashboardID,
						Position = noOfLines
					};

					d.Lines.Add(line);
				}
				else
				{
					line = master.Lines.Find(model.ID);

					if (!line.Dashboard.IsEditable(master.User))
					{
						throw new Exception(Language.YouAreNotAuthorised);
					}
				}

				// Both branches apply these values, and model.Position is ignored, so Save never
				// moves a line.
				line.Name = model.Name;
				line.Description = model.Description;
				line.Display = model.Display;

				master.SaveChanges();
				return Json(new { line.ID });
			}
			catch (Exception e)
			{
				return ExceptionResult(e);
			}
		}

		[HttpPost]
		public JsonResult Update(
			int id,
			string name,
			string description,
			string display)
		{
			try
			{
				var line = master.Lines.Find(id);

				if (!line.Dashboard.IsEditable(master.User))
				{
					throw new Exception(Language.YouAreNotAuthorised);
				}

				line.Name = name;
				line.Description = description;
				line.Display = display;

				master.SaveChanges();

				return Json(new { success = true });
			}
			catch (Exception e)
			{
				return ExceptionResult(e);
			}
		}

		/// <summary>
		/// Fetch fills Position, but Save never reads it.
		/// </summary>
		public class Model
		{
			public int DashboardID { get; set; }
			public string Description { get; set; }
			public string Display { get; set; }
			public int ID { get; set; }
			public string Name { get; set; }
			public int Position { get; set; }
		}
	}
}
