/*
 * Reads, writes and removes rebate transaction detail rows, which live in per-setup tables named
 * RBTPostedTransactionDetail_N and RBTUnpostedTransactionDetail_N. The read methods resolve N from
 * the transaction through its master header's SetupID, while the delete and drop methods take N
 * directly as projectID. Most calls run SQL through the context's rebates connection, which the
 * constructor opens if it is closed. Saving bulk-copies a details DataTable after its columns are
 * checked against the target table. A static helper also rewrites file names.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Shared.Validation;
using Dorlavex.Rebates.Data;
using NLog;
using System.Collections.Generic;
using Shared.Extensions;
using Shared.Exceptions;
using Dorlavex.Database.Metadata;
using Dorlavex.Rebates.Entities;
using System.Linq;
using Shared.Logging.Instrumentation;

namespace Dorlavex.Rebates.Helpers
{
    public class TransactionHelper
    {
        private static readonly Logger s_logger = LogManager.GetCurrentClassLogger();
        private readonly IResultsTableManager _resultsTableManager;

        public TransactionHelper(RebatesContext rebates, IResultsTableManager resultsTableManager)
        {
            Rebates = rebates;
            _resultsTableManager = resultsTableManager;
            RebatesConnection = rebates.RebatesConnection;

            // Only a Closed connection is opened here; a connection in any other state is left as
            // it is.
            if (RebatesConnection.State == ConnectionState.Closed)
            {
                RebatesConnection.Open();
            }
        }

        private RebatesContext Rebates { get; }

        private SqlConnection RebatesConnection { get; }

        /// <summary>
        /// Command timeout in seconds, passed to Run for the two delete statements.
        /// </summary>
        private int Timeout => 300;

        public void DeletePostedTransactionDetailsForRebate(int projectID, int postedTransactionID)
        {
            var tableName = string.Format("RBTPostedTransactionDetail_{0}", projectID);
            // The existence check makes the delete a no-op when the project has no such table yet.
            // For example, projectID 7 and postedTransactionID 42 delete the rows with PostedID 42
            // from RBTPostedTransactionDetail_7.
            var sql = string.Format(@"if exists (select 1 from INFORMATION_SCHEMA.TABLES where TABLE_SCHEMA = 'dbo' AND TABLE_NAME = '{0}')
                                begin
                                    delete from [dbo].{1} where [PostedID] = {2}
                                end", tableName, tableName, postedTransactionID);

            Rebates.RebatesConnection.Run(sql, Timeout);
        }

        public void DeleteUnpostedTransactionDetailsForRebate(int projectID, int unpostedTransactionID)
        {
            var tableName = string.Format("RBTUnpostedTransactionDetail_{0}", projectID);
            // Works the same way as the posted delete, but is keyed on UnpostedID in the unposted
            // table.
            var sql = string.Format(@"if exists (select 1 from INFORMATION_SCHEMA.TABLES where TABLE_SCHEMA = 'dbo' AND TABLE_NAME = '{0}')
                                begin
                                    delete from [dbo].{1} where [UnpostedID] = {2}
                                end", tableName, tableName, unpostedTransactionID);

            Rebates.RebatesConnection.Run(sql, Timeout);
        }

        /// <summary>
        /// Drops the unposted table first and then the posted one. Each drop is guarded by an
        /// existence check, so a missing table is skipped, and both calls use Run without the
        /// explicit timeout.
        /// </summary>
        public void DropTransactionDetailsTablesForProject(int projectID)
        {
            var unpostedTableName = string.Format("RBTUnpostedTransactionDetail_{0}", projectID);
            var postedTableName = string.Format("RBTPostedTransactionDetail_{0}", projectID);
            var sql = @"if exists (select 1 from INFORMATION_SCHEMA.TABLES where TABLE_SCHEMA = 'dbo' AND TABLE_NAME = '" + unpostedTableName + @"')
                               begin
                                drop table [dbo].[" + unpostedTableName + @"]
                               end";
            Rebates.RebatesConnection.Run(sql);

            sql = @"if exists (select 1 from INFORMATION_SCHEMA.TABLES where TABLE_SCHEMA = 'dbo' AND  TABLE_NAME = '" + postedTableName + @"')
                               begin
                                drop table [dbo].[" + postedTableName + @"]
                               end";
            Rebates.RebatesConnection.Run(sql);
        }

        public DataTable GetPostedTransactionDetails(int postedTransactionID)
        {
            // The detail table is named by the setup, not the transaction, so the ID is resolved
            // through the posted transaction's MasterID to its master header's SetupID.
            var masterID = Rebates.Entities.RBTPostedTransactions.Find(postedTransactionID).MasterID;
            var setupID = Rebates.Entities.RBTMasterHeaders.Find(masterID).SetupID;

            var readSql = $"select * from [dbo].[RBTPostedTransactionDetail_{setupID}] where [PostedID] = {postedTransactionID}";

            var postedTransactionDetails = Rebates.RebatesConnection.DataTable(readSql);
            // Renames the known database column names to spaced display labels; every other column
            // keeps its name.
            foreach (DataColumn column in postedTransactionDetails.Columns)
            {
                switch (column.ColumnName)
                {
                    case "PostedID":
                        column.ColumnName = "Posted ID";
                        break;
                    case "PercentageBasedAmount":
                        column.ColumnName = "Percentage Based Amount";
                        break;
                    case "FixedAmount":
                        column.ColumnName = "Fixed Amount";
                        break;
                    case "BracketSplitPercentage":
                        column.ColumnName = "Bracket Split Percentage";
                        break;
                }
            }

            return postedTransactionDetails;
        }

        public DataTable GetUnpostedTransactionDetails(int unpostedTransactionID)
        {
            // Uses the same two-step lookup as the posted read, going through the unposted
            // transaction's MasterID.
            var masterID = Rebates.Entities.RBTUnpostedTransactions.Find(unpostedTransactionID).MasterID;
            var setupID = Rebates.Entities.RBTMasterHeaders.Find(masterID).SetupID;

            var readSql = $"select * from [dbo].[RBTUnpostedTransactionDetail_{setupID}] where [UnpostedID] = {unpostedTransactionID}";
            var unpostedTransactionDetails = Rebates.RebatesConnection.DataTable(readSql);

            foreach (DataColumn column in unpostedTransactionDetails.Columns)
            {
                switch (column.ColumnName)
                {
                    case "UnpostedID":
                        column.ColumnName = "Unposted ID";
                        break;
                    case "PercentageBasedAmount":
                        column.ColumnName = "Percentage Based Amount";
                        break;
                    case "FixedAmount":
                        column.ColumnName = "Fixed Amount";
                        break;
                    case "BracketSplitPercentage":
                        column.ColumnName = "Bracket Split Percentage";
                        break;
                }
            }

            return unpostedTransactionDetails;
        }

        public void PostTransactionsForSingleRebate(int rebateID)
        {
            var userName = Rebates.Master.User.Name;
            // The user name is embedded as a string literal, so DoubleSingleQuotes doubles any
            // single quote in it; for example, ab'c becomes ab''c.
            string sqlScript = $"exec RBTPostSingleRebate {rebateID}, '{SqlExtensions.DoubleSingleQuotes(userName)}'";

            Rebates.RebatesConnection.NonQueryScript(sqlScript);
        }

        public void SaveUnpostedTransactionDetails(RBTUnpostedTransaction unpostedTransaction, DatabaseMetadata metadata, bool persistResults)
        {
            // When persistResults is false, nothing is checked or written.
            if (!persistResults)
            {
                return;
            }

            // The destination table is chosen by the master header's SetupID.
            var tableSetupID = Rebates.Entities.RBTMasterHeaders.Find(unpostedTransaction.MasterID).SetupID;
            var dataTable = unpostedTransaction.TransactionDetails;

            //check that the table columns match
            _resultsTableManager.CheckTableColumns(tableSetupID, dataTable.Columns.Cast<DataColumn>().ToList(), Rebates.Master.User.Name, metadata);

            // Every row is stamped with the header's UnpostedID before copying, overwriting any
            // value it held, so each detail row links to its header.
            foreach (DataRow dataTableRow in dataTable.Rows)
            {
                dataTableRow.SetField("UnpostedID", unpostedTransaction.UnpostedID);
            }

            // FireTriggers makes the destination table's insert triggers run during the bulk load.
            // The null transaction means the copy is not enlisted in an explicit transaction.
            using (var bulkCopy = new SqlBulkCopy(Rebates.RebatesConnection, SqlBulkCopyOptions.FireTriggers, null))
            {
                bulkCopy.DestinationTableName = ResultsTableManager.GetTransactionDetailsTableName(
                    ResultsTableManager.TableType.Unposted, tableSetupID);

                try
                {
                    foreach (DataColumn column in dataTable.Columns)
                    {
                        // Maps each source column by ordinal to a destination column of the same
                        // name, so the DataTable's column names must match the target table's.
                        bulkCopy.ColumnMappings.Add(column.Ordinal, column.ColumnName);
                    }
                    bulkCopy.BulkCopyTimeout = 0;                   // Infinity
                    using (Tracing.StartActivityWithMethodName("bulkCopy", "WriteToServer"))
                    {
                        bulkCopy.WriteToServer(dataTable);
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged with the MasterID and rethrown as NotValidException. Its
                    // report names the UnpostedID and carries the error text plus any inner
                    // message.
                    s_logger.Error(ex, "Error persisting result details for rule {ruleId}", unpostedTransaction.MasterID);
                    var messages = new List<Message>();

                    var message = "An error occurred attempting to save details to RBTUnpostedTransactionDetail table. " + ex.Message + " " + ex.InnerException?.Message;

                    messages.Add(new Message(message));
                    throw new NotValidException(new Report() { Type = "UnpostedResultSummaryForBracket", Name = unpostedTransaction.UnpostedID.ToString(), Messages = messages });
                }
            }
        }

        /// <summary>
        /// Replaces invalid file name characters.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="replacementChar">The replacement character.</param>
        /// <param name="invalidChars">The invalid chars array.</param>
        public static string ReplaceInvalidFileNameChars(string fileName, char replacementChar = '_', char[] invalidChars = null)
        {
            // Defaults to the platform's invalid file name characters.
            if (invalidChars == null)
            {
                invalidChars = System.IO.Path.GetInvalidFileNameChars();
            }

            // A replacement that is itself invalid would leave the name invalid, so it is rejected
            // up front.
            if (invalidChars.Contains(replacementChar))
            {
                throw new ArgumentException(string.Format("{0} is not a valid file name char", replacementChar));
            }

            var fileNameBuilder = new System.Text.StringBuilder(fileName);

            // Every occurrence of each invalid character is replaced; for example, "a/b:c" with
            // '_' becomes "a_b_c" when both '/' and ':' are in the set.
            invalidChars.ForEach(invalidChar => fileNameBuilder.Replace(invalidChar, replacementChar));
            return fileNameBuilder.ToString();
        }
    }
}
