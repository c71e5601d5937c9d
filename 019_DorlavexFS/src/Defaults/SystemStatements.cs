/*
 * Creates the default statement entities: a Trial Balance placeholder and the standard balance
 * sheet, profit and loss and cash flow statements. Each standard statement takes the caller's
 * top-level dimension GUID, gets its detail rows from the matching Standard*StatementDetails
 * class, and receives a fresh GlobalID, so two calls give two distinct statements.
 */
using Dorlavex.FS.Entities;
using System;
using System.Collections.Generic;

namespace Dorlavex.FS.Defaults
{
    internal static class SystemStatements
    {
        /// <summary>
        /// The placeholder carries no details or top-level dimension; its "Trial Balance" type
        /// makes ListRelevantDimensionsForStatement return an empty set.
        /// </summary>
        public static IEnumerable<EFStatement> GeneratePlaceholderStatements()
        {
            return new List<EFStatement>
            {
                new EFStatement { Name = "Trial Balance", Type = "Trial Balance", IsDefault = true, GlobalID = Guid.Empty },
            };
        }

        /// <summary>
        /// Uses the Category dimension and marks it as an existing top-level dimension.
        /// </summary>
        public static EFStatement GenerateStandardBalanceSheetStatement(Guid topLevelDimensionGlobalId)
        {
            return new EFStatement()
            {
                Type = "Balance Sheet",
                Name = "Balance Sheet",
                IsDefault = true,
                TopLevelDimension = "Category",
                TopLevelDimensionGlobalID = topLevelDimensionGlobalId,
                Details = StandardBalanceSheetStatementDetails.Generate(),
                UsesExistingTLD = true,
                GlobalID = Guid.NewGuid()
            };
        }

        /// <summary>
        /// Same shape as the balance sheet, also on Category, with profit and loss details.
        /// </summary>
        public static EFStatement GenerateStandardProfitAndLossStatement(Guid topLevelDimensionGlobalId)
        {
            return new EFStatement()
            {
                Type = "Profit and Loss",
                Name = "Profit and Loss",
                IsDefault = true,
                TopLevelDimension = "Category",
                TopLevelDimensionGlobalID = topLevelDimensionGlobalId,
                UsesExistingTLD = true,
                Details = StandardProfitAndLossStatementDetails.Generate(),
                GlobalID = Guid.NewGuid()
            };
        }

        /// <summary>
        /// The only standard statement using Classification as its top-level dimension.
        /// </summary>
        public static EFStatement GenerateStandardCashFlowStatement(Guid topLevelDimensionGlobalId)
        {
            return new EFStatement()
            {
                Name = "Cash Flow",
                Type = "Cash Flow",
                IsDefault = true,
                TopLevelDimension = "Classification",
                TopLevelDimensionGlobalID = topLevelDimensionGlobalId,
                Details = StandardCashFlowStatementDetails.Generate(),
                UsesExistingTLD = true,
                GlobalID = Guid.NewGuid()
            };
        }
    }
}
