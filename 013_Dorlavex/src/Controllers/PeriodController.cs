/*
 * Creates, updates or deletes defined periods through AppContext.Master.DefinedPeriods.
 * DefinedPeriod maps the posted object with the injected lookup, validates the name, then creates
 * or updates and returns the ID.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Dorlavex.Database;
using Dorlavex.Identity;
using Dorlavex.Models.Mappers;
using Dorlavex.Models.WebApi;

namespace Dorlavex.Controllers
{
	public class PeriodController : BaseController
	{
		private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

		public PeriodController(IGlobalIdentifierLookup globalIdentifierLookup)
		{
			GlobalIdentifierLookup = globalIdentifierLookup;
		}

		[HttpPost]
		public JsonResult DefinedPeriod(DefinedPeriod period)
		{
			try
			{

				var dp = DefinedPeriodMapper.WebApiToModel(period, GlobalIdentifierLookup);

				// Name uniqueness is checked only for user-owned periods, using the name,
				// database, this period's ID and the user.
				if (dp.UserID != null)
				{

					bool definedPeriodNameExists =
						AppContext.Master.DefinedPeriods.IsUserDefinedPeriodNameUsed(dp.Name, dp.DatabaseID, dp.ID, (int)dp.UserID);

					if (definedPeriodNameExists)
					{
						return InvalidResult("Name", MultiLingual.LanguageResources.Language.NameMustBeUnique);
					}
				}

				// The quote check runs after the uniqueness check, so a duplicate name reports
				// that error first.
				if (period.Name.Contains("'"))
				{
					return InvalidResult("Name", MultiLingual.LanguageResources.Language.NameCannotContainASingleQuote);
				}

				// An ID of zero means a new period.
				if (period.ID == 0)
				{
					AppContext.Master.DefinedPeriods.Create(dp);
				}
				else
				{
					AppContext.Master.DefinedPeriods.Update(dp);
				}

				return Json(new { dp.ID });
			}
			catch (Exception e)
			{
				return ExceptionResult(e);
			}
		}

		[HttpPost]
		public JsonResult DeletePeriod(int periodID)
		{
			try
			{
				AppContext.Master.DefinedPeriods.Delete(periodID);
				return Json(new { });
			}
			catch (Exception e)
			{
				return ExceptionResult(e);
			}
		}

	}
}
