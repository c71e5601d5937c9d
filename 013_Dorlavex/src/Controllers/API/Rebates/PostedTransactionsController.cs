/*
 * Serves REST endpoints for posted rebate transactions: deleting them for a whole rebate or for
 * chosen rebate and calculation pairs, and returning grid pages of posted summaries per project or
 * per rule, plus the detail rows of one posted result. Summary endpoints send a query to a
 * handler, and the generic GenerateGridResponse turns the returned objects into a DataTable by
 * reflection. It then hands that table to the DataTable overload, which adds the optional
 * percentage column, builds the GridResponse and sets number formats from the project's display
 * precision.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.Rebates.Handlers.GetPostedResultsForProject;
using System.Reflection;
using System.Web;
using System.Web.Http;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Rebates;
using Dorlavex.Rebates.Handlers.GetPostedResultsForRule;
using Dorlavex.Rebates.Models;
using Shared.Extensions;
using Shared.Helpers;

namespace Dorlavex.Controllers.API.Rebates
{
	[RoutePrefix("rebates/api/posted-transactions")]
	public class PostedTransactionsController : BaseApiController
	{
		/// <summary>
		/// Removes every posted transaction of the rebate; the true flag is passed through
		/// unchanged.
		/// </summary>
		[HttpDelete, Route("~/rebates/api/rebates/{rebateID}/delete-posted-transactions")]
		public void Delete(int rebateID)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			AppContext.Rebates.PostedTransactions.DeleteAllPostedTransactionsForRebate(rebateID, true);
		}

		/// <summary>
		/// A list of pairs rather than a dictionary, so one rebate ID may appear with several
		/// calculation IDs.
		/// </summary>
		[HttpPost, Route("delete-transactions")]
		public void DeleteSpecificForRebate([FromBody] List<KeyValuePair<int, int>> rebateIDToCalculationIDPairs)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			AppContext.Rebates.PostedTransactions.DeleteSelectedPostedTransactions(rebateIDToCalculationIDPairs);
		}

		[HttpGet, Route("~/rebates/api/projects/{projectID}/posted-transactions")]
		public GridResponse GetAllForProject(int projectID, string sortColumn = null, bool sortDescending = false, int skip = 0, int take = 0, string search = null, string dateFrom = null, string dateTo = null)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			// DateTime.Parse throws FormatException on text it cannot read. DateTo is pushed
			// forward one day, so a date-only end value reaches the start of the next day rather
			// than the start of the chosen day.
			var allPostedTransactions = AppContext.Rebates.GetPostedResultSummaryForProject.Handle(new GetPostedResultsForProjectQuery
			{
				ProjectId = projectID,
				Search = search,
				DateFrom = dateFrom is null ? null : DateTime.Parse(dateFrom),
				DateTo = dateTo is null ? null : DateTime.Parse(dateTo).AddDays(1)
			});

			// Precision comes from the project and sets how many decimals the numeric columns
			// show.
			var displayPrecision = AppContext.Rebates.Project.GetByID(projectID).DisplayPrecision;
			var percentageColumn = true;
			return GenerateGridResponse(allPostedTransactions, sortColumn, sortDescending, skip, take, displayPrecision, percentageColumn);
		}

		[HttpGet, Route("{id}/details")]
		public GridResponse GetDetailsForSummary(int id, string sortColumn = null, bool sortDescending = false, int skip = 0, int take = 0)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			var postedTransactionDetails = AppContext.Rebates.TransactionHelper.GetPostedTransactionDetails(id);

			// TransactionID is dropped when present, so it never reaches the grid columns or the
			// formatting loop.
			if (postedTransactionDetails.Columns.Contains("TransactionID"))
			{
				postedTransactionDetails.Columns.Remove("TransactionID");
			}

			// Precision is found by walking posted result, then rebate, then project. No
			// percentage column is asked for here.
			var postedResult = AppContext.Rebates.PostedTransactions.GetByID(id);
			var rebate = AppContext.Rebates.Rebate.GetByID(postedResult.RebateId);
			var result = AppContext.Rebates.Project.GetByID(rebate.ProjectID).DisplayPrecision;

			return GenerateGridResponse(postedTransactionDetails, sortColumn, sortDescending, skip, take, result, columnsToNotTally: RebatesContext.GetColumnsToNotTally());
		}

		[HttpGet, Route("~/rebates/api/rebates/{rebateID}/posted-transactions")]
		public GridResponse GetTransactions(int rebateID, string sortColumn = null, bool sortDescending = false, int skip = 0, int take = 0, string search = null, string dateFrom = null, string dateTo = null)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			// The rule query is keyed by the rebate ID taken from the route.
			var postedTransactions = AppContext.Rebates.GetPostedResultSummaryForRule.Handle(new GetPostedResultsForRuleQuery
			{
				Search = search,
				DateFrom = dateFrom is null ? null : DateTime.Parse(dateFrom),
				DateTo = dateTo is null ? null : DateTime.Parse(dateTo).AddDays(1),
				RuleId = rebateID
			});

			var rebate = AppContext.Rebates.Rebate.GetByID(rebateID);
			var displayPrecision = AppContext.Rebates.Project.GetByID(rebate.ProjectID).DisplayPrecision;
			var percentageColumn = true;
			var columnsToNotTally = RebatesContext.GetColumnsToNotTally();
			return GenerateGridResponse(postedTransactions, sortColumn, sortDescending, skip, take, displayPrecision, percentageColumn, columnsToNotTally);
		}

		/// <summary>
		/// When percentageColumn is true, this overload adds a column to the caller's table, so the
		/// table is changed, not just read.
		/// </summary>
		private static GridResponse GenerateGridResponse(DataTable dataTable, string sortColumn, bool sortDescending, int skip, int take, int displayPrecision,
						bool percentageColumn = false, List<string> columnsToNotTally = null)
		{
			var request = new GridRequest
			{
				SortColumn = sortColumn,
				SortDescending = sortDescending,
				Skip = skip,
				Take = take
			};

			var options = new GridResponse.GridResponseDataTableOptions
			{
				AddSumHeaderRow = false,
				ColumnsToNotTally = columnsToNotTally
			};

			if (percentageColumn)
			{
				dataTable.Columns.Add(Language.Percentage, typeof(decimal));
				foreach (DataRow row in dataTable.Rows)
				{
					try
					{
						// With TotalAmount 25 and TransactionAmount 200 the cell is 0.125, shown
						// as 12.50%. A zero divisor, a DBNull value or a missing column throws,
						// and the catch then stores zero.
						row[Language.Percentage] = Convert.ToDecimal(row["TotalAmount"]) / Convert.ToDecimal(row["TransactionAmount"]);
					}
					catch (Exception)
					{
						row[Language.Percentage] = decimal.Zero;
					}
				}
			}

			var response = GridResponse.FromDataTable(dataTable, request, 0, options);

			foreach (DataColumn column in dataTable.Columns)
			{
				// Only non-integral numeric columns get a format. With precision 2 the format is
				// "#,0.00", so 1234.5 shows as 1,234.50. Single throws if no response column, or
				// more than one, carries that name.
				if (column.DataType.IsNumericType() && !column.DataType.IsIntegralNumericType())
				{
					response.Columns.Single(c => c.Name == column.ColumnName).Format = "#,0." + new string('0', displayPrecision);
				}
			}

			// The percentage column is a decimal, so the loop above gave it a precision format
			// first. This later step replaces it with the percent format.
			if (percentageColumn)
			{
				response.Columns.Single(c => c.Name == Language.Percentage).Format = "0.00%";
			}

			return response;
		}

		/// <summary>
		/// Every public property of T becomes a column, and the same props array fills each row, so
		/// values stay lined up with their columns.
		/// </summary>
		private static GridResponse GenerateGridResponse<T>(IEnumerable<T> collection, string sortColumn, bool sortDescending, int skip, int take, int displayPrecision,
						bool percentageColumn = false, List<string> columnsToNotTally = null)
		{
			var props = typeof(T).GetProperties();

			var table = new DataTable();
			// Nullable property types are unwrapped because DataColumn does not accept Nullable<T>
			// as its data type.
			table.Columns.AddRange(props.Select(p => new DataColumn(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType)).ToArray());
			foreach (var row in collection)
			{
				var values = props.Select(p => p.GetValue(row, null)).ToArray();
				table.Rows.Add(values);
			}

			return GenerateGridResponse(table, sortColumn, sortDescending, skip, take, displayPrecision, percentageColumn, columnsToNotTally);
		}
	}
}
