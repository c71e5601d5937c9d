/*
 * Serves administration endpoints for custom period types: deleting a batch, showing one type's
 * page, and creating a new type by name. Each action authorises against "CustomPeriodTypes". The
 * two JSON actions require the anti-forgery attribute and turn exceptions into error results
 * through the base controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Dorlavex.Areas.Administration.Views.CustomPeriodType;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Security.AntiForgery;

namespace Dorlavex.Areas.Administration.Controllers
{
	public class CustomPeriodTypeController : BaseController
	{
		public CustomPeriodTypeController(ICustomPeriodTypeContext customPeriodTypeContext, IDatabaseBuildFlagManager databaseBuildFlagManager)
		{
			CustomPeriodTypeContext = customPeriodTypeContext;
			DatabaseBuildFlagManager = databaseBuildFlagManager;
		}

		private ICustomPeriodTypeContext CustomPeriodTypeContext { get; }
		private IDatabaseBuildFlagManager DatabaseBuildFlagManager { get; }

		[HttpPost]
		[DorlavexAntiForgery]
		public JsonResult Delete(List<int> customPeriodTypeIDs)
		{
			try
			{
				Authorise("CustomPeriodTypes");
				if (customPeriodTypeIDs == null || !customPeriodTypeIDs.Any()) return InvalidResult("customPeriodTypeIDs", Language.NoIDsPassedToController);

				// Each type is removed and its build triggers set before moving to the next. If an
				// exception occurs partway, the earlier types stay removed and the caller gets an
				// error result.
				foreach (var customPeriodTypeID in customPeriodTypeIDs)
				{
					CustomPeriodTypeContext.RemoveById(customPeriodTypeID);
					DatabaseBuildFlagManager.SetBuildTriggersAfterCustomPeriodTypeUpdate(customPeriodTypeID);
				}

				return Json(new { });
			}
			catch (Exception ex)
			{
				return ExceptionResult(ex);
			}
		}

		public ActionResult Index(int id)
		{
			Authorise("CustomPeriodTypes");

			// IsUsedInSolution is passed to the view alongside the type.
			var viewModel = new IndexViewModel
			{
				CustomPeriodType = CustomPeriodTypeContext.GetByID(id),
				IsUsedInSolution = CustomPeriodTypeContext.IsUsedInSolution(id)
			};
			return View(viewModel);
		}

		[HttpPost]
		[DorlavexAntiForgery]
		public JsonResult Save(string Name)
		{
			try
			{
				Authorise("CustomPeriodTypes");
				// Reserved words are compared after ToLower, so "Month" or "YEAR" is rejected as
				// well.
				var reservedWords = new List<string> { "year", "month", "day" };

				// Only null is rejected here; an empty name goes on to the later checks.
				if (Name == null) return InvalidResult("Name", Language.NameIsRequired);
				if (reservedWords.Contains(Name.ToLower())) return InvalidResult("Name", String.Format(Language._IsAReservedWord, Name));
				// The lookup receives the lowercased name, while the new type is stored with Name
				// exactly as typed.
				if (CustomPeriodTypeContext.GetByName((Name.ToLower())) != null) return InvalidResult("Name", Language.NameMustBeUnique);

				CustomPeriodTypeContext.Create(new CustomPeriodType {Name = Name});

				return Json(new { });
			}
			catch (Exception ex)
			{
				return ExceptionResult(ex);
			}
		}
	}
}
