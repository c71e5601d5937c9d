using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Reflection;
using System.Web.Http;
using Dorlavex.Loggers;
using Dorlavex.Models;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Rebates;
using Dorlavex.Rebates.Handlers.GetUnpostedResultsForProject;
using Dorlavex.Rebates.Handlers.GetUnpostedTransactionsForProject;
using Dorlavex.Rebates.Models;
using Shared.Extensions;
using Shared.Helpers;

namespace Dorlavex.Controllers.API.Rebates
{
    /// <summary>
    /// Grids for unposted transactions with totals and a percentage column.
    /// </summary>
    [RoutePrefix("rebates/api/unposted-transactions")]
    public class UnpostedTransactionsController : BaseApiController
    {
        #region Endpoints

        /// <summary>
        /// Deletes the unposted transactions for a rebate
        /// </summary>
        /// <param name="rebateID">The rebateID to delete it for</param>
        [HttpDelete, Route("~/rebates/api/rebates/{rebateID}/delete-unposted-transactions")]
        public void Delete(int rebateID)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);

            AppContext.Rebates.UnpostedTransactions.DeleteAllUnpostedTransactionsForRebate(rebateID);
        }

        /// <summary>
        /// Deletes the unposted transactions for multiple rebates
        /// </summary>
        /// <param name="rebateIDs"></param>
        [HttpPost, Route("delete-transactions")]
        public void Delete([FromBody] List<int> rebateIDs)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            
            // Throws on a null body. Each rebate is deleted in turn; a failure stops the loop and
            // leaves earlier deletions done.
            foreach (int rebateID in rebateIDs)
            {
                // Calls the single-rebate overload, so the endpoint hit is logged again for every
                // ID.
                Delete(rebateID);
            }
        }

        /// <summary>
        /// Gets all of the unposted transactions for Summary UI
        /// This is lots of data, so it aggregates all of the detail information into single rows
        /// </summary>
        /// <param name="projectID"></param>
        /// <param name="sortColumn"></param>
        /// <param name="sortDescending"></param>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <param name="search"></param>
        /// <returns></returns>
        [HttpGet, Route("~/rebates/api/projects/{projectID}/unposted-transactions")]
        public GridResponse GetAllForProject(int projectID,
                                         string sortColumn = null,
                                         bool sortDescending = false,
                                         int skip = 0,
                                         int take = 0,
                                         string search = null,
                                         UnpostedTransactionQueryRowFilter? rowFilter = null)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);

            var response = AppContext.Rebates.GetUnpostedResultSummaryForProject.Handle(new GetUnpostedResultsForProjectQuery
            {
                ProjectId = projectID,
                Search = search,
                RowFilter = rowFilter
            });

            var displayPrecision = AppContext.Rebates.Project.GetByID(projectID).DisplayPrecision;
            // Project summary rows get the computed percentage column.
            var percentageColumn = true;

            return GenerateGridResponse(response, sortColumn, sortDescending, skip, take, displayPrecision, percentageColumn);
        }

        /// <summary>
        /// Gets all of the unposted transactions and their detail information as a summary row for details
        /// </summary>
        /// <param name="id">The UnpostedTransactions ID to get the details for</param>
        /// <param name="sortColumn"></param>
        /// <param name="sortDescending"></param>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <returns>A result grid response with all the transaction rows returned</returns>
        [HttpGet, Route("{id}/details")]
        public GridResponse GetDetailsForSummary(int id,
                 string sortColumn = null,
                 bool sortDescending = false,
                 int skip = 0,
                 int take = 0)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);

            var response = AppContext.Rebates.TransactionHelper.GetUnpostedTransactionDetails(id);
            // Internal key column is dropped so it is neither shown nor tallied.
            if (response.Columns.Contains("TransactionID"))
                response.Columns.Remove("TransactionID");

            var columnsToNotTally = RebatesContext.GetColumnsToNotTally();            

            var unpostedTransaction = AppContext.Rebates.UnpostedTransactions.GetByID(id);
            var rebate = AppContext.Rebates.Rebate.GetByID(unpostedTransaction.RebateId);
            var displayPrecision = AppContext.Rebates.Project.GetByID(rebate.ProjectID).DisplayPrecision;
            // Detail rows get no percentage column; they are not assumed to have the amount
            // columns it needs.
            var percentageColumn = false;
            
            return GenerateGridResponse(response, sortColumn, sortDescending, skip, take, displayPrecision, percentageColumn, columnsToNotTally);
        }

        /// <summary>
        /// Gets all the unposted transactions for a rebate
        /// </summary>
        /// <param name="rebateID"></param>
        /// <param name="sortColumn"></param>
        /// <param name="sortDescending"></param>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <returns></returns>
        [HttpGet, Route("~/rebates/api/rebates/{rebateID}/unposted-transactions")]
        public GridResponse GetTransactions(int rebateID,
                                            string sortColumn = null,
                                            bool sortDescending = false,
                                            int skip = 0,
                                            int take = 0)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);

            var response = AppContext.Rebates.GetUnpostedResultSummaryForRule.Handle(new Dorlavex.Rebates.Handlers.GetUnpostedResultsForRule.GetUnpostedResultsForRuleQuery
            {
                RuleId = rebateID
            });

            var rebate = AppContext.Rebates.Rebate.GetByID(rebateID);
            var displayPrecision = AppContext.Rebates.Project.GetByID(rebate.ProjectID).DisplayPrecision;
            var percentageColumn = true;
            var columnsToNotTally = RebatesContext.GetColumnsToNotTally();

            return GenerateGridResponse(response, sortColumn, sortDescending, skip, take, displayPrecision, percentageColumn, columnsToNotTally);
        }

        /// <summary>
        /// Posts transactions for a single selected rebate
        /// </summary>
        /// <param name="rebateID"></param>
        [HttpPost, Route("post-single-rebate-transactions")]
        public void Post(int rebateID)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            AppContext.Rebates.TransactionHelper.PostTransactionsForSingleRebate(rebateID);
        }

        /// <summary>
        /// Posts the unposted transactions for multiple rebates
        /// </summary>
        /// <param name="rebateIDs"></param>
        [HttpPost, Route("post-transactions")]
        public void Post([FromBody] List<int> rebateIDs)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            // Throws on a null body; rebates are posted one by one and a failure stops at that
            // rebate with earlier ones already posted.
            foreach (int rebateID in rebateIDs)
            {
                Post(rebateID);
            }
        }
        #endregion

        /// <summary>
        /// Takes an IEnumerable, converts it to a DataTable using the public properties of its rows as columns
        /// and builds a grid response from it.
        /// </summary>
        /// <typeparam name="T">A row from either a summarised projectID(project level) row or a Rule(rebate level) row.</typeparam>
        /// <param name="collection">The rows to put in the grid.</param>
        /// <param name="sortColumn">Name of the column to sort by</param>
        /// <param name="sortDescending">Should sort descending? If not, it will sort ascending</param>
        /// <param name="skip">How many rows to skip. with 0 it returns all rows</param>
        /// <param name="take">How many rows to return. with 0 it returns all rows</param>
        /// <returns></returns>
        private static GridResponse GenerateGridResponse<T>(IEnumerable<T> collection, string sortColumn, bool sortDescending,
                int skip, int take, int displayPrecision, bool percentageColumn = false, List<string> columnsToNotTally = null)
        {
            //Create a DataTable from the collection
            var properties = typeof(T).GetProperties();
            // Column types are unwrapped from Nullable because DataColumn does not accept Nullable
            // types; null values are stored as DBNull.
            var dataTable = new DataTable();
            dataTable.Columns.AddRange(
                properties.Select(p => new DataColumn(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType)).ToArray()
            );

            foreach (var row in collection)
            {
                // Values follow the order of properties, which matches the column order added
                // above.
                var values = properties.Select(p => p.GetValue(row, null)).ToArray();
                dataTable.Rows.Add(values);
            }

            return GenerateGridResponse(dataTable, sortColumn, sortDescending, skip, take, displayPrecision, percentageColumn, columnsToNotTally);
        }

        private static GridResponse GenerateGridResponse(DataTable dataTable, string sortColumn, bool sortDescending,
                        int skip, int take, int displayPrecision, bool percentageColumn = false, List<string> columnsToNotTally = null)
        {

            //Generate the response based on pagination to do in the back-end.
            var request = new GridRequest { SortColumn = sortColumn, SortDescending = sortDescending, Skip = skip, Take = take };
            var options = new GridResponse.GridResponseDataTableOptions
            {
                AddSumHeaderRow = true,
                ColumnsToNotTally = columnsToNotTally,
            };

            // Needs TotalAmount and TransactionAmount columns. Example: 150 over 1000 gives 0.15,
            // shown as 15.00%.
            if (percentageColumn)
            {
                dataTable.Columns.Add(Language.Percentage, typeof(decimal));
                foreach (DataRow row in dataTable.Rows)
                {
                    try
                    {
                        //Percentage is now based on total amount against transaction amount
                        row[Language.Percentage] = Convert.ToDecimal(row["TotalAmount"]) / (Convert.ToDecimal(row["TransactionAmount"]));
                    }
                    catch (Exception)
                    {
                        // Division by zero, DBNull or missing columns all give 0 instead of
                        // failing the whole grid.
                        row[Language.Percentage] = 0;
                    }
                }
            }

            // Built after the percentage column is added, so it is included in the grid and its
            // sum row.
            var gridResponse = GridResponse.FromDataTable(dataTable, request, 0, options);

            //Attribute format for currency and percentage columns
            foreach (DataColumn dataColumn in dataTable.Columns)
            {
                // Only decimal-like columns get the precision format. Example: precision 2 gives
                // "#,0.00", so 1234.5 shows as 1,234.50.
                if (dataColumn.DataType.IsNumericType() && !dataColumn.DataType.IsIntegralNumericType())
                {
                    gridResponse.Columns.Single(c => c.Name == dataColumn.ColumnName).Format = "#,0." + new string('0', displayPrecision);
                }
            }
            
            // Overrides the precision format set above for the percentage column.
            if (percentageColumn)
                gridResponse.Columns.Single(c => c.Name == Language.Percentage).Format = "0.00%";

            return gridResponse;
        }
    }
}
