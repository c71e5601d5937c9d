/*
 * Exports rebate calculation results to a CSV or XLSX file. CreateAndExportFile takes calculation
 * ID to master header ID pairs, which GetCalculationIDToRebateIDPairs can build for a whole
 * project. It groups them by calculation, runs the posted or unposted summary query once per
 * calculation, merges the results into one DataTable, renames its columns to display titles and
 * sorts it. It then reads the display precision of the first master header's project and uses it
 * as the number format when writing the file. CreateFilePath supplies a time-stamped file name in
 * a directory it creates on demand.
 */
using Dorlavex.Rebates.Entities;
using Dorlavex.Rebates.Helpers;
using Shared.Helpers;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data.SqlClient;
using Syncfusion.XlsIO;
using System.Data;

namespace Dorlavex.Rebates.Contexts
{
    public class TransactionExporter
    {
        /// <summary>
        /// Excel number format applied to the date columns of XLSX output.
        /// </summary>
        private const string DATE_FORMAT = "yyyy-MM-dd";

        public TransactionExporter(RebatesContext rebates)
        {
            Rebates = rebates;
        }

        private RebatesContext Rebates { get; }

        /// <summary>
        /// The pair list must not be empty, because CreateDataTable needs at least one group and
        /// the precision lookup reads element 0. Only the first master header's project precision
        /// is applied, and it covers the whole file.
        /// </summary>
        public void CreateAndExportFile(string transactionType, List<KeyValuePair<int, int>> calculationIDToRebateIDPairs, string fileType, string filePath, string sortColumn, string sortDirection)
        {
            var dt = CreateDataTable(transactionType, calculationIDToRebateIDPairs, sortColumn, sortDirection);

            #region Get display precision
            // The first pair's Value is a master header ID. Its SetupID identifies the project
            // whose DisplayPrecision sets the number format.
            var setupID = Rebates.Entities.RBTMasterHeaders.Find(calculationIDToRebateIDPairs[0].Value).SetupID;
            var precision = Rebates.Project.GetByID(setupID).DisplayPrecision;
            // A precision of 2 gives "#,0.00", so 1234.5 shows as 1,234.50.
            var precisionFormatString = $"#,0.{new string('0', precision)}";
            #endregion

            // The file type is matched case-insensitively. Anything other than CSV or XLSX throws,
            // but only after the queries have already run.
            switch (fileType.ToUpper())
            {
                case "CSV":
                    //For CSVs, we'll format the percentage column manually as it's incredibly buggy in CSVs
                    var formattedPercentageColumn = dt.Columns.Add("FormattedPercentage", typeof(string));

                    // Percentage comes from the SQL as TotalAmount divided by TransactionAmount,
                    // or 0 when the amount is 0 or NULL, so 0.1234 becomes "12.34%". A row whose
                    // value isn't a decimal keeps a null in the new column.
                    foreach (var row in dt.AsEnumerable()) {
                        if(row["Percentage"] is decimal percent) {//Grab the number out

                            row[formattedPercentageColumn] = percent.ToString("0.00%");//Write a new number as string to the new column
                        }
                    }
                    // Percentage is the query's last column, so the new string column takes its
                    // place at the end of the table.
                    dt.Columns.Remove("Percentage"); //Delete the number column (CSV format doesn't do column types)
                    formattedPercentageColumn.ColumnName = "Percentage"; //Rename the new column the column deleted above (and header to new column)

                    ExportHelper.DataTableToCsv(path: filePath, dt: dt, numberFormatString: precisionFormatString);
                    break;
                case "XLSX":
                    {
                        // Creates the workbook from the shared factory. Only its first worksheet
                        // is used.
                        IWorkbook workbook = Exports.SyncFusion.ExcelApplicationFactory.Create().CreateEmptyWorkbook();
                        IWorksheet sheet = workbook.Worksheets[0];

                        var dateColumns = new List<string>() { "Transaction Start Date", "Transaction End Date", "Calculation Date" };
                        var numberColumns = new List<string>() { "Transaction Amount", "Transaction Quantity", "Percentage Amount", "Fixed Amount", "Total Amount" };
                        var percentageColumns = new List<string>() { "Percentage" };

                        sheet.Name = "RebatesExport";
                        // Writes the column titles to row 1 and the data from row 2, starting at
                        // column A.
                        sheet.ImportDataTable(dt, true, 1, 1);//new syncfusions api: 1-based indexing! Woot

                        // Columns are picked by comparing DisplayText with the titles set by
                        // ApplyTitlesToDataTableColumns. If a title changes there, these lists
                        // must change with it.
                        foreach (var column in sheet.Columns.Where(c => dateColumns.Contains(c.DisplayText))) {
                            column.CellStyle.NumberFormat = DATE_FORMAT;
                        }

                        foreach (var column in sheet.Columns.Where(c => numberColumns.Contains(c.DisplayText))) {
                            column.CellStyle.NumberFormat = precisionFormatString;
                        }

                        // Percentages stay numeric in XLSX and get a percent format, instead of
                        // the string conversion used for CSV.
                        foreach (var column in sheet.Columns.Where(c => percentageColumns.Contains(c.DisplayText))) {
                            column.CellStyle.NumberFormat = "0.00%";
                        }

                        workbook.SaveAs(filePath);
                    }
                    break;
                default:
                    throw new ArgumentException($"Unsupported filetype '{fileType}'.", nameof(fileType));
            }
        }

        /// <summary>
        /// Builds the export path but does not create the file. The timestamp uses the user's local
        /// time and the invariant culture, giving names like "&lt;project
        /// name&gt;-yyyyMMdd-HHmmss.xlsx" with a lower-cased extension. Characters that are invalid
        /// in file names are replaced by TransactionHelper.
        /// </summary>
        public string CreateFilePath(Master.Models.User user, List<KeyValuePair<int, int>> calculationIDToRebateIDPairs, int projectID, string fileType, string directory)
        {
            var userNow = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, user.TimeZoneInfo);
            var todayFileFormat = userNow.ToString("yyyyMMdd-HHmmss", System.Globalization.CultureInfo.InvariantCulture);
            // A projectID of 0 means none was given, so the project is taken from the first pair's
            // master header. In that case the list must not be empty.
            projectID = projectID == 0 ? Rebates.Entities.RBTMasterHeaders.Find(calculationIDToRebateIDPairs[0].Value).SetupID : projectID;
            var projectName = Rebates.Project.GetByID(projectID).Name;
            var filename = TransactionHelper.ReplaceInvalidFileNameChars($"{projectName}-{todayFileFormat}.{fileType.ToLower()}");
            var filePath = System.IO.Path.Combine(directory, filename);
            // Creates the directory, including any missing parents, so the later save has
            // somewhere to write.
            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }

            return filePath;
        }

        /// <summary>
        /// Returns one pair for each RBTCalculationMasterHeader row of every calculation set up
        /// under the project, keyed by calculation ID. Soft-deleted rows are included here; the
        /// summary queries drop them later with their DeletedDate filter. A calculation with
        /// several master headers yields several pairs with the same Key, which CreateDataTable
        /// groups again.
        /// </summary>
        public List<KeyValuePair<int, int>> GetCalculationIDToRebateIDPairs(int projectID)
        {
            var calculationIDs = Rebates.Entities.RBTCalculations
                .Where(c => c.SetupID == projectID)
                .Select(c => c.ID)
                .ToList();

            // AsEnumerable switches to in-memory LINQ before the KeyValuePair values are built, so
            // only the row query runs in the database.
            var calculationIDToRebateIDPairs = Rebates.Entities.RBTCalculationMasterHeaders
                .Where(cmh => calculationIDs.Contains(cmh.CalculationID))
                .AsEnumerable()
                .Select(cmh => new KeyValuePair<int, int>(cmh.CalculationID, cmh.MasterHeaderID))
                .ToList();

            return calculationIDToRebateIDPairs;
        }

        /// <summary>
        /// Maps query column names, case-insensitively, to export titles. CalculationDate and
        /// TransactionDate both become "Calculation Date", and TransactionQuantity and
        /// TransactionQTY both become "Transaction Quantity", so posted and unposted tables end up
        /// with the same titles. A null name maps to "Rule". Unknown names such as Type or
        /// Percentage pass through unchanged.
        /// </summary>
        private static string GetDataColumnTitleFromName(string name)
        {
            switch (name?.ToUpper())
            {
                case "BASEDONLINKFIELD":
                    return "Pay To / Receive From";
                case "CALCULATIONDATE":
                    return "Calculation Date";
                case "CODE":
                    return "Rule";
                case "CALCULATIONDESCRIPTION":
                    return "Description";
                case "FIXEDAMOUNT":
                    return "Fixed Amount";
                case "PERCENTAGEAMOUNT":
                    return "Percentage Amount";
                case "TOTALAMOUNT":
                    return "Total Amount";
                case "TRANSACTIONAMOUNT":
                    return "Transaction Amount";
                case "TRANSACTIONDATE":
                    return "Calculation Date";
                case "TRANSACTIONENDMONTH":
                    return "Transaction End Date";
                case "TRANSACTIONQUANTITY":
                case "TRANSACTIONQTY":
                    return "Transaction Quantity";
                case "TRANSACTIONSTARTMONTH":
                    return "Transaction Start Date";
                case null:
                    return "Rule";
                default:
                    return name;
            }
        }

        /// <summary>
        /// Renames the columns in place. The titles must stay distinct, because DataTable rejects
        /// duplicate column names.
        /// </summary>
        private void ApplyTitlesToDataTableColumns(DataTable dataTable)
        {
            foreach (DataColumn column in dataTable.Columns)
            {
                column.ColumnName = GetDataColumnTitleFromName(column.ColumnName);
            }
        }

        /// <summary>
        /// Runs one query per calculation. Pairs are grouped by calculation ID, each group's master
        /// header IDs go into one IN list, and later tables are merged into the first, which Merge
        /// extends with their rows, matching columns by name. With no pairs, dataTable stays null
        /// and the title step fails, so callers must pass at least one pair.
        /// </summary>
        private DataTable CreateDataTable(string transactionType, IEnumerable<KeyValuePair<int, int>> calculationIDToRebateIDPairs, string sortColumn, string sortDirection)
        {
            DataTable dataTable = null;
            var calculationIdGroups = calculationIDToRebateIDPairs.GroupBy(c => c.Key);

            foreach (var calculationIdGroup in calculationIdGroups)
            {
                var calculationId = calculationIdGroup.Key;
                var rebateIDs = calculationIdGroup.Select(r => r.Value).ToList();
                DataTable calcDataTable;

                // transactionType is checked inside the loop, so an unknown value throws only when
                // there is at least one group.
                switch (transactionType.ToUpper())
                {
                    case "UNPOSTED":
                        calcDataTable = GetUnpostedTransactionSummary(calculationId, rebateIDs);
                        break;
                    case "POSTED":
                        calcDataTable = GetPostedTransactionSummary(calculationId, rebateIDs);
                        break;
                    default:
                        throw new ArgumentException($"Unexpected value of {transactionType}.", nameof(transactionType));
                }

                if (dataTable == null) dataTable = calcDataTable;
                else dataTable.Merge(calcDataTable);
            }

            ApplyTitlesToDataTableColumns(dataTable);

            var dataView = dataTable.DefaultView;
            // The sort uses titles, not query names, which is why sortColumn goes through the same
            // mapping. With no sortColumn the newest calculation dates come first. Otherwise
            // "CalculationDescription" with "desc" becomes "Description desc, [Rule]". Rule is
            // always the tie-breaker.
            dataView.Sort = sortColumn == null ? $"[Calculation Date] desc, [Rule]" : $"{GetDataColumnTitleFromName(sortColumn)} {sortDirection}, [Rule]";

            // ToTable copies the rows into a new table in the view's sorted order.
            return dataView.ToTable();
        }

        /// <summary>
        /// Has the same shape as GetUnpostedTransactionSummary but selects posted rows (IsPosted =
        /// 1) and skips rows whose calculation has a DeletedDate. Its columns are named
        /// TransactionDate and TransactionQTY, which the title mapping turns into the same titles
        /// the unposted query gets.
        /// </summary>
        private DataTable GetPostedTransactionSummary(int calculationID, IEnumerable<int> rebateIDs)
        {
            #region Prepare the query
            var rebateIDParameters = rebateIDs.Select((rebateID, index) => new SqlParameter($"@rebateID{index}", rebateID)).ToList();
            // Type is spelled out from mh.Type: 0 is Receivable, 1 is Payable, and 2 takes the
            // Type of the alternate bracket master header through the left join. That gives NULL
            // if the alternate header is missing or has any other Type. Percentage guards against
            // division by zero: NULLIF turns a zero amount into NULL, and ISNULL then returns 0.
            string unpostedSummarySQL = string.Format(@"
                select
                    mh.[Code],
                    md.[BasedOnLinkField],
                    case when mh.[Type] = 0 then 'Receivable'
                            when mh.[Type] = 1 then 'Payable'
                            when mh.[Type] = 2 then
                            case when ph.[Type] = 0 then 'Receivable'
                                    when ph.[Type] = 1 then 'Payable' else null end end [Type],
                    c.[Description],
                    CAST(c.[TransactionStartMonth] AS DATE) as [TransactionStartMonth],
                    CAST(c.[TransactionEndMonth] AS DATE) as [TransactionEndMonth],
                    c.[LastRunDate] as [TransactionDate],
                    cmh.[TransactionAmount],
                    cmh.[TransactionQuantity] as [TransactionQTY],
                    cmh.[PercentageAmount],
                    cmh.[FixedAmount],
                    cmh.[TotalAmount],
                    ISNULL(cmh.[TotalAmount]/NULLIF(cmh.[TransactionAmount],0),0) as [Percentage]

                from [RBTCalculationMasterHeader] cmh

                    inner join [RBTMasterHeader] mh
                        on cmh.MasterHeaderID = mh.[ID]
                    left outer join [RBTMasterHeader] ph
                        on mh.[AlternateBracketMasterHeaderID] = ph.[ID]
                    inner join [RBTMasterDetail] md
                        on mh.[ID] = md.[MasterHeaderID]
                    inner join [RBTCalculation] c
                        on cmh.[CalculationID] = c.[ID] and c.[DeletedDate] IS NULL

                where
                    cmh.[IsPosted] = 1 and
                    cmh.[calculationID] = @calculationID and
                    cmh.[MasterHeaderID] in ({0}) and
                    cmh.[DeletedDate] is null", string.Join(",", rebateIDParameters.Select(p => p.ParameterName)));
            // The rebate ID parameters are followed by @calculationID. Every parameter is named,
            // so their order doesn't affect the query.
            var parameters = new List<DbParameter>(rebateIDParameters) { new SqlParameter("@calculationID", calculationID) };
            #endregion

            var dt = Rebates.RebatesConnection.DataTable(unpostedSummarySQL, parameters.ToArray());
            return dt;
        }

        /// <summary>
        /// Selects the calculation's unposted rows (IsPosted = 0) for the listed master headers and
        /// leaves out soft-deleted result rows. The inner join to RBTMasterDetail yields one output
        /// row for each detail row of the header.
        /// </summary>
        private DataTable GetUnpostedTransactionSummary(int calculationID, IEnumerable<int> rebateIDs)
        {
            #region Prepare the query
            var rebateIDParameters = rebateIDs.Select((rebateID, index) => new SqlParameter($"@rebateID{index}", rebateID)).ToList();
            string unpostedSummarySQL = string.Format(@"
                select

                    mh.[Code],
                    md.[BasedOnLinkField],
                    case when mh.[Type] = 0 then 'Receivable'
                            when mh.[Type] = 1 then 'Payable'
                            when mh.[Type] = 2 then
                            case when ph.[Type] = 0 then 'Receivable'
                                    when ph.[Type] = 1 then 'Payable' else null end end [Type],
                    c.[Description],
                    CAST(c.[TransactionStartMonth] AS DATE) as [TransactionStartMonth],
                    CAST(c.[TransactionEndMonth] AS DATE) as [TransactionEndMonth],
                    c.[LastRunDate] as [CalculationDate],
                    cmh.[TransactionAmount],
                    cmh.[TransactionQuantity],
                    cmh.[PercentageAmount],
                    cmh.[FixedAmount],
                    cmh.[TotalAmount],
                    ISNULL(cmh.[TotalAmount]/NULLIF(cmh.[TransactionAmount],0),0) as [Percentage]

                from [RBTCalculationMasterHeader] cmh

                inner join [RBTMasterHeader] mh
                    on mh.[ID] = cmh.[MasterHeaderID]
                left outer join [RBTMasterHeader] ph
                    on mh.[AlternateBracketMasterHeaderID] = ph.[ID]
                inner join [RBTMasterDetail] md
                    on mh.[ID] = md.[MasterHeaderID]
                inner join [RBTCalculation] c
                    on c.[ID] = cmh.[CalculationID]

                where

                    cmh.[IsPosted] = 0 and
                    cmh.[CalculationID] = @calculationID and
                    cmh.[MasterHeaderID] in ({0}) and
                    cmh.[DeletedDate] is null", string.Join(",", rebateIDParameters.Select(p => p.ParameterName)));
            var parameters = new List<DbParameter>(rebateIDParameters) { new SqlParameter("@calculationID", calculationID) };
            #endregion

            var dt = Rebates.RebatesConnection.DataTable(unpostedSummarySQL, parameters.ToArray());
            return dt;
        }
    }
}
