/*
 * Writes calculation bookkeeping rows to the rebates database over one SqlConnection, which the
 * constructor opens if it is closed and every method then reuses without closing. Deletions are
 * soft: they stamp DeletedDate with the server's UTC time and DeletedBy with the current user's
 * name instead of removing rows. The cleanup method is the exception and issues a real DELETE.
 * Result rows are inserted one master header at a time, errors and status text are written onto
 * existing rows, and empty leftovers can be purged per calculation.
 */
using Dorlavex.Master.Models;
using Dorlavex.Rebates.Models;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using SqlExtensions = Shared.Extensions.SqlExtensions;


namespace Dorlavex.Rebates.Contexts
{
    public class CalculationHelper
    {
        /// <summary>
        /// Only a Closed state triggers Open. The caller keeps ownership of the connection, and
        /// nothing in this class closes or disposes it.
        /// </summary>
        public CalculationHelper(SqlConnection rebatesConnection, User user)
        {
            RebatesConnection = rebatesConnection;
            User = user;
            //Useful helper functions require an open connection
            if (RebatesConnection.State == System.Data.ConnectionState.Closed)
                RebatesConnection.Open();

        }

        private SqlConnection RebatesConnection { get; }
        private User User { get; }

        /// <summary>
        /// Soft-deletes one RBTCalculation row by ID. A null Username is sent as DBNull, so
        /// DeletedBy becomes NULL.
        /// </summary>
        public void DeleteFromCalculation(int calculationId)
        {
            SqlExtensions.Run(RebatesConnection, @"UPDATE [RBTCalculation] SET DeletedDate = GETUTCDATE(), DeletedBy = @username WHERE [ID] = @calculationId",
                new SqlParameter("@username", User.Username ?? (object)DBNull.Value), new SqlParameter("@calculationId", calculationId));
        }

        /// <summary>
        /// Soft-deletes every RBTCalculationMasterHeader row of the calculation, whatever master
        /// header it belongs to.
        /// </summary>
        public void DeleteFromCalculationMasterHeader(int calculationId)
        {
            SqlExtensions.Run(RebatesConnection, @"UPDATE [RBTCalculationMasterHeader] SET DeletedDate = GETUTCDATE(), DeletedBy = @username WHERE [CalculationID] = @calculationId",
                            new SqlParameter("@username", User.Username ?? (object)DBNull.Value), new SqlParameter("@calculationId", calculationId));
        }

        public void DeleteFromCalculationMasterHeader(IEnumerable<int> rebateIDs, int calculationId)
        {
            var rebateIDParameters = rebateIDs.Select((rebateID, index) => new SqlParameter($"@rebateID{index}", rebateID)).ToList();
            var rebateIdString = string.Join(",", rebateIDParameters.Select(p => p.ParameterName));

            // The fixed parameters come first and the per-ID ones follow, with names matching
            // those spliced into the IN list above.
            SqlExtensions.Run(RebatesConnection, $@"UPDATE [RBTCalculationMasterHeader] SET DeletedDate = GETUTCDATE(), DeletedBy = @username WHERE [CalculationID] = @calculationId and [MasterHeaderID] in ({rebateIdString})",
                            new[] { new SqlParameter("@username", User.Username ?? (object)DBNull.Value), new SqlParameter("@calculationId", calculationId) }
                                .Concat(rebateIDParameters).ToArray());
        }

        /// <summary>
        /// Overwrites Status and Message on the calculation row. A null message is stored as NULL.
        /// </summary>
        public void SetStatusAndMessage(int status, string message, int calculationID)
        {
            SqlExtensions.Run(RebatesConnection, @"
                update [RBTCalculation] set
                    [Status] = @status,
                    [Message] = @message
                where [ID] = @calculationID",
                new SqlParameter("@status", status),
                new SqlParameter("@message", message ?? (object)DBNull.Value),
                new SqlParameter("@calculationID", calculationID));
        }

        /// <summary>
        /// Updates the existing row for this calculation and master header pair. If no such row
        /// exists, nothing is touched and no row is created.
        /// </summary>
        public void WriteErrorToCalculationMasterHeader(int masterHeaderID, int calculationID, string error)
        {
            SqlExtensions.Run(RebatesConnection, @"
                update [RBTCalculationMasterHeader] set [Error] = @error
                where
                    [CalculationID] = @calculationID and
                    [MasterHeaderID] = @masterHeaderID",
            new SqlParameter("@error", error),
            new SqlParameter("@calculationID", calculationID),
            new SqlParameter("@masterHeaderID", masterHeaderID));
        }

        /// <summary>
        /// Inserts a new row on each call with no check for an existing one, so calling it twice
        /// for the same pair writes two rows.
        /// </summary>
        internal void WriteResultsToCalculationMasterHeader(CalculationMasterHeader calculationMasterHeader)
        {
            var sql = @"INSERT INTO [RBTCalculationMasterHeader] (
                [MasterHeaderID],
                [CalculationID],
                [ActualSpend],
                [BasedOn],
                [CurrentBracket],
                [MaxRebateOnCurrentBracket],
                [DistanceToNextBracket],
                [FixedAmount],
                [CurrentRebateAmount],
                [IsPosted],
                [IsZeroRow],
                [MinRebateOnNextBracket],
                [NextBracket],
                [PercentageAmount],
                [PercentageOfBracket],
                [TransactionAmount],
                [TransactionQuantity],
                [TotalAmount],
                [CumulativePeriodStart],
                [CumulativePeriodEnd],
                [IsLastPeriodInCalculation]
            )
            VALUES (
                @masterHeaderID,
                @calculationID,
                @actualSpend,
                @basedOn,
                @currentBracket,
                @maxRebateOnCurrentBracket,
                @distanceToNextBracket,
                @fixedAmount,
                @currentRebateAmount,
                @isPosted,
                @isZeroRow,
                @minRebateOnNextBracket,
                @nextBracket,
                @percentageAmount,
                @percentageOfBracket,
                @transactionAmount,
                @transactionQuantity,
                @totalAmount,
                @cumulativePeriodStart,
                @cumulativePeriodEnd,
                @isLastPeriodInCalculation
            );
            ";

            // Nullable values are handled in two ways. FixedAmount, PercentageAmount,
            // TransactionAmount and TransactionQuantity fall back to 0, while the bracket and
            // spend fields fall back to NULL. IsPosted is always sent as the string "false", which
            // SQL Server converts for the column, so every new row starts unposted.
            SqlExtensions.Run(RebatesConnection, sql,
                new SqlParameter("@actualSpend", calculationMasterHeader.ActualSpend ?? (object)DBNull.Value),
                new SqlParameter("@basedOn", calculationMasterHeader.BasedOn ?? (object)DBNull.Value),
                new SqlParameter("@calculationID", calculationMasterHeader.CalculationID),
                new SqlParameter("@currentBracket", calculationMasterHeader.CurrentBracket ?? (object)DBNull.Value),
                new SqlParameter("@maxRebateOnCurrentBracket", calculationMasterHeader.MaxRebateOnCurrentBracket ?? (object)DBNull.Value),
                new SqlParameter("@masterHeaderID", calculationMasterHeader.MasterHeaderID),
                new SqlParameter("@distanceToNextBracket", calculationMasterHeader.DistanceToNextBracket ?? (object)DBNull.Value),
                new SqlParameter("@fixedAmount", calculationMasterHeader.FixedAmount ?? 0),
                new SqlParameter("@currentRebateAmount", calculationMasterHeader.CurrentRebateAmount ?? (object)DBNull.Value),
                new SqlParameter("@isPosted", "false"),
                new SqlParameter("@isZeroRow", calculationMasterHeader.IsZeroRow),
                new SqlParameter("@minRebateOnNextBracket", calculationMasterHeader.MinRebateOnNextBracket ?? (object)DBNull.Value),
                new SqlParameter("@nextBracket", calculationMasterHeader.NextBracket ?? (object)DBNull.Value),
                new SqlParameter("@percentageAmount", calculationMasterHeader.PercentageAmount ?? 0),
                new SqlParameter("@percentageOfBracket", calculationMasterHeader.PercentageOfBracket ?? (object)DBNull.Value),
                new SqlParameter("@transactionAmount", calculationMasterHeader.TransactionAmount ?? 0),
                new SqlParameter("@transactionQuantity", calculationMasterHeader.TransactionQuantity ?? 0),
                new SqlParameter("@totalAmount", calculationMasterHeader.TotalAmount),
                new SqlParameter("@cumulativePeriodStart", calculationMasterHeader.CumulativePeriodStart),
                new SqlParameter("@cumulativePeriodEnd", calculationMasterHeader.CumulativePeriodEnd),
                new SqlParameter("@isLastPeriodInCalculation", calculationMasterHeader.IsLastPeriodInCalculation)
            );
        }

        /// <summary>
        /// Hard-deletes rows of this calculation that have neither a TransactionAmount nor an
        /// Error. Rows written by WriteResultsToCalculationMasterHeader store 0 rather than NULL
        /// for a missing TransactionAmount, so they survive this step. Rows that received an error
        /// through WriteErrorToCalculationMasterHeader survive as well.
        /// </summary>
        internal void CleanUpEmptyCalculationMasterHeadersForCalculation(int calculationId)
        {
            SqlExtensions.Run(RebatesConnection, @"    DELETE FROM [RBTCalculationMasterHeader]
    WHERE [TransactionAmount] IS NULL AND [Error] IS NULL AND [CalculationID] = @calculationId",
            new SqlParameter("@calculationId", calculationId));
        }
    }
}
