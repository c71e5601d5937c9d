/*
 * Serves administration JSON endpoints for the custom periods of one custom period type: a
 * sortable grid, bulk delete, saving one period, and bulk upload from a delimited text file. Each
 * endpoint authorises against "CustomPeriodTypes" first, and the base controller turns any
 * exception into an error result. After a change, the build triggers for the affected type are set
 * through DatabaseBuildFlagManager, and Save also re-runs the defined-period synchroniser for that
 * type. Upload copies the posted stream once to detect the delimiter from the first line and again
 * to parse the rows, then hands the parsed periods to CustomPeriodLoader for validation and
 * loading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Models;
using Dorlavex.Models.DefinedPeriods;
using Dorlavex.Models.Helpers;
using Dorlavex.Models.Master;
using Dorlavex.Models.Utilities;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Security.AntiForgery;
using Shared.Extensions;
using Shared.Web;
using static Dorlavex.Extensions.Table;
using CustomPeriod = Dorlavex.Models.Master.CustomPeriod;

namespace Dorlavex.Areas.Administration.Controllers
{
	public class CustomPeriodController : BaseController
	{
		public CustomPeriodController(ICustomPeriodContext customPeriodContext,  ICustomPeriodTypeContext customPeriodTypeContext, IDatabaseBuildFlagManager databaseBuildFlagManager,
			IDefinedPeriodContext definedPeriodContext, IDatabaseRepository databaseRepository, IDatabaseMetadataProvider databaseMetadataProvider)
		{
			CustomPeriodContext = customPeriodContext;
			CustomPeriodTypeContext = customPeriodTypeContext;
			DatabaseBuildFlagManager = databaseBuildFlagManager;
			DefinedPeriodContext = definedPeriodContext;
			DatabaseRepository = databaseRepository;
			DatabaseMetadataProvider = databaseMetadataProvider;
		}

		private ICustomPeriodContext CustomPeriodContext { get; }
		private ICustomPeriodTypeContext CustomPeriodTypeContext { get; }
		private IDatabaseBuildFlagManager DatabaseBuildFlagManager { get; }
		private IDefinedPeriodContext DefinedPeriodContext { get; }
		private IDatabaseRepository DatabaseRepository { get; }
		private IDatabaseMetadataProvider DatabaseMetadataProvider { get; }

		[HttpPost]
		public JsonResult CustomPeriodGrid(Request request, int customPeriodTypeID)
		{
			try
			{
				Authorise("CustomPeriodTypes");

				var customPeriodType = CustomPeriodTypeContext.GetByID(customPeriodTypeID);

				var data = new DataTable();
				data.Columns.Add("ID", typeof(int));
				data.Columns.Add("Name", typeof(string));
				data.Columns.Add("StartDate", typeof(DateTime));
				data.Columns.Add("EndDate", typeof(DateTime));
				data.Columns.Add("Year", typeof(int));

				// Only periods whose type matches the requested ID become grid rows.
				var customPeriods = master.CustomPeriods.Where(cp => cp.CustomPeriodType.ID == customPeriodTypeID);

				foreach (var customPeriod in customPeriods)
				{
					var row = data.NewRow();
					row["ID"] = customPeriod.ID;
					row["Name"] = customPeriod.Name;
					row["StartDate"] = customPeriod.StartAt;
					row["EndDate"] = customPeriod.EndAt;
					row["Year"] = customPeriod.CustomYear;

					data.Rows.Add(row);
				}

				// ID is the row key, and the user's time zone is given to the table.
				var t = new Dorlavex.Extensions.Table(data)
				{
					KeyField = "ID",
					TimeZoneInfo = master.User.TimeZoneInfo
				};

				// StartDate is the default sort when the client sends no sort column.
				if (string.IsNullOrEmpty(request.SortColumn)) request.SortColumn = "StartDate";

				// ID is hidden from display but still serves as the key field.
				t.Columns.Single(c => c.Name == "ID").IsVisible = false;

				t.Columns.Single(c => c.Name == "Name").Title = Language.Name;
				t.Columns.Single(c => c.Name == "StartDate").Title = Language.Start;
				t.Columns.Single(c => c.Name == "EndDate").Title = Language.End;
				t.Columns.Single(c => c.Name == "Year").Title = Language.Year;

				// Names are HTML-encoded in both branches. They are wrapped in an anchor only when
				// the type has no SyncItemName and is not used in a solution. IsUsedInSolution is
				// called once for each rendered row.
				t.Columns.Single(c => c.Name == "Name").Formatter = (row, _name) =>
				{
					var val = (string)row["Name"];
					var isUsedInSolution = CustomPeriodTypeContext.IsUsedInSolution(customPeriodType.ID);

					if (!string.IsNullOrWhiteSpace(customPeriodType.SyncItemName) || isUsedInSolution)
					{
						return HttpUtility.HtmlEncode(val);
					}

					return "<a>" + HttpUtility.HtmlEncode(val) + "</a>";
				};

				// The dates are formatted with the invariant culture, so the columns show only the
				// date part in the same pattern for every user.
				t.Columns.Single(c => c.Name == "StartDate").Formatter = (row, _name) => ((DateTime) row["StartDate"]).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				t.Columns.Single(c => c.Name == "EndDate").Formatter = (row, _name) => ((DateTime) row["EndDate"]).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

				return Json(t.Process(data, request));
			}
			catch (Exception ex)
			{
				return ExceptionResult(ex);
			}
		}

		[HttpPost]
		[DorlavexAntiForgery]
		public JsonResult Delete(List<int> customPeriodIDs)
		{
			try
			{
				Authorise("CustomPeriodTypes");
				// A null or empty list returns a field validation result instead of throwing.
				if (customPeriodIDs == null || customPeriodIDs.Any() == false) return InvalidResult("customPeriodIDs", Language.NoIDsPassedToController);

				// The type is read from the first ID before anything is removed, because the
				// record no longer exists afterwards. Build triggers are then set for this one
				// type.
				var customPeriodTypeID = CustomPeriodContext.GetByID(customPeriodIDs.First()).CustomPeriodTypeID;
				
				foreach (var customPeriodID in customPeriodIDs)
				{
					CustomPeriodContext.Remove(customPeriodID);
				}

				DatabaseBuildFlagManager.SetBuildTriggersAfterCustomPeriodTypeUpdate(customPeriodTypeID);

				return Json(new { });
			}
			catch (Exception ex)
			{
				return ExceptionResult(ex);
			}
		}

		[HttpPost]
		[DorlavexAntiForgery]
		public JsonResult Save(CustomPeriod customPeriod)
		{
			try
			{
				Authorise("CustomPeriodTypes");

				// The incoming period is checked against the existing periods in
				// master.CustomPeriods. The first failure names the field and message returned to
				// the client.
				var validationResult = CustomPeriodValidator.ValidateCustomPeriod(customPeriod, master.CustomPeriods);
				if (!validationResult.IsValid) return InvalidResult(validationResult.InvalidField, validationResult.Message);

				// An ID of 0 marks a new period. Any other ID loads the stored record and
				// overwrites its fields.
				var newPeriod = customPeriod.ID == 0;

				var dbCustomPeriod = newPeriod ? new Dorlavex.Master.Models.CustomPeriod() : CustomPeriodContext.GetByID(customPeriod.ID);

				dbCustomPeriod.CustomPeriodTypeID = customPeriod.CustomPeriodTypeID;
				dbCustomPeriod.Name = customPeriod.Name;
				dbCustomPeriod.CustomYear = customPeriod.CustomYear;
				// StartAt drops its time of day, and EndAt goes through EndOfDayForSqlServer, the
				// same treatment the upload parser gives each row.
				dbCustomPeriod.StartAt = customPeriod.StartAt.Date;
				dbCustomPeriod.EndAt = customPeriod.EndAt.EndOfDayForSqlServer();

				if (newPeriod)
				{
					CustomPeriodContext.Create(dbCustomPeriod);
				}
				else
				{
					CustomPeriodContext.Update(dbCustomPeriod);
				}

				var definedPeriodsSynchroniserCommand = new DefinedPeriodsSynchroniserCommand
				{
					CustomPeriodType = dbCustomPeriod.CustomPeriodTypeID
				};

				// A synchroniser is built for each save, with a delegate that looks up metadata by
				// database ID. It runs after the create or update so it sees the saved period.
				new DefinedPeriodsSynchroniser(DatabaseRepository, CustomPeriodContext, CustomPeriodTypeContext, DefinedPeriodContext, database => DatabaseMetadataProvider.GetMetadata(database.ID)).Handle(definedPeriodsSynchroniserCommand);

				// This is the incoming type ID, which equals the one just assigned to
				// dbCustomPeriod.
				DatabaseBuildFlagManager.SetBuildTriggersAfterCustomPeriodTypeUpdate(customPeriod.CustomPeriodTypeID);

				return Json(new { });
			}
			catch (Exception ex)
			{
				return ExceptionResult(ex);
			}
		}

		[HttpPost]
		[DorlavexAntiForgery]
		public JsonNetResult Upload()
		{
			try
			{
				Authorise("CustomPeriodTypes");

				// Only the first posted file is read.
				var file = Request.Files[0];

				// Every lowercase m becomes M, because in .NET format strings 'm' means minutes
				// and 'M' means month: "dd/mm/yyyy" becomes "dd/MM/yyyy". As a result, a minute
				// field can't be expressed.
				var dateFormat = Request.Form["dateFormat"].Replace('m', 'M');
				// A missing or non-numeric periodTypeID throws, and the catch below reports it.
				var periodTypeID = int.Parse(Request.Form["periodTypeID"]);
				var customPeriodType = master.CustomPeriodTypes.Find(periodTypeID);

				var customPeriodLoader = new CustomPeriodLoader(master, customPeriodType);

				var customPeriods = ReadCustomPeriods(file, dateFormat, periodTypeID);

				// When loading fails, the loader's validation results go back with success=false,
				// and build triggers are not set.
				if (!customPeriodLoader.LoadCustomPeriods(customPeriods))
				{
					return JsonNetResult.Json(new
					{
						success = false,
						errors = customPeriodLoader.CustomPeriodValidationResults
					});
				}

				DatabaseBuildFlagManager.SetBuildTriggersAfterCustomPeriodTypeUpdate(customPeriodType.ID);

				return JsonNetResult.Json(new { success = true });
			}
			catch (Exception ex)
			{
				return ExceptionJsonNetResult(ex);
			}
		}

		/// <summary>
		/// Reads the first line from an in-memory copy of the upload and counts how many of pipe,
		/// comma and tab appear in it. Exactly one kind must be present: a line containing both '|'
		/// and ',' raises the more-than-one message, and a line with none raises the
		/// no-valid-delimiters message. Repeats of the same character are fine.
		/// </summary>
		private static string GetDelimiter(HttpPostedFileBase file)
		{
			var stream = new MemoryStream();
			new StreamCopier(file.InputStream, stream).Copy();

			var delimiter = "";
			using (var streamReader = new StreamReader(stream))
			{
				var row = streamReader.ReadLine();
				var possibleDelimiters = new List<string> { "|", ",", "\t" }.Where(d => row.Contains(d));

				delimiter = possibleDelimiters.Count() == 1 ? possibleDelimiters.First() : null;

				if (delimiter == null)
				{
					throw new Exception(!possibleDelimiters.Any() ? Language.NoValidDelimitersWereFoundInTheFile : Language.MoreThanOneDelimiterHasBeenUsedInTheFile);
				}
			}

			return delimiter;
		}

		/// <summary>
		/// Every line, including the first, is parsed as a data row of exactly four fields: name,
		/// start date, end date and custom year. Any row with a different field count throws and
		/// aborts the whole upload.
		/// </summary>
		private static IEnumerable<CustomPeriod> ReadCustomPeriods(HttpPostedFileBase file, string dateFormat, int periodTypeID)
		{
			var customPeriods = new List<CustomPeriod>();

			var delimiter = GetDelimiter(file);

			var stream = new MemoryStream();
			// A separate copy of the input stream feeds the parser, since the reader used in
			// GetDelimiter is disposed with its own stream.
			new StreamCopier(file.InputStream, stream).Copy();

			using (var textParser = new Microsoft.VisualBasic.FileIO.TextFieldParser(stream))
			{
				textParser.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
				textParser.SetDelimiters(delimiter);

				while (!textParser.EndOfData)
				{
					var fields = textParser.ReadFields();

					if (fields.Count() == 4)
					{
						// The name and dates are fully trimmed, but the year only has trailing
						// space removed before int.Parse. Both dates must match dateFormat exactly
						// under the invariant culture, or ParseExact throws.
						var customPeriod = new CustomPeriod
						{
							CustomPeriodTypeID = periodTypeID,
							Name = fields[0].Trim(),
							StartAt = DateTime.ParseExact(fields[1].Trim(), dateFormat, CultureInfo.InvariantCulture).Date,
							EndAt = DateTime.ParseExact(fields[2].Trim(), dateFormat, CultureInfo.InvariantCulture).EndOfDayForSqlServer(),
							CustomYear = int.Parse(fields[3].TrimEnd())
						};

						customPeriods.Add(customPeriod);
					}
					else throw new Exception(Language.IncorrectNumberOfColumnsSupplied);
				}
			}

			return customPeriods;
		}
	}
}
