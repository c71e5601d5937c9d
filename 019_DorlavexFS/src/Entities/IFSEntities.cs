/*
 * Exposes the financial statements tables as Entity Framework DbSet properties on a disposable
 * context, so callers depend on this interface rather than a concrete context and can query or
 * change each table through its set.
 */
using System;
using System.Data.Entity;
using Shared.EF.Context;

namespace Dorlavex.FS.Entities
{
    /// <summary>
    /// The financial statements tables (schema fs) of the master database.
    /// </summary>
    public interface IFSEntities : IDbContext, IDisposable
    {
        DbSet<EFBudgetMapping> BudgetMappings { get; set; }

        DbSet<EFBudgetMappingStatisticalStream> BudgetMappingStatisticalStreams { get; set; }

        DbSet<EFCustomSortOrder> CustomSortOrder { get; set; }

        DbSet<EFStatementDetail> StatementDetails { get; set; }

        DbSet<EFStatementLayout> StatementLayouts { get; set; }

        DbSet<EFStatement> Statements { get; set; }

        DbSet<EFFinancialYearBand> FinancialYearBands { get; set; }

        /// <summary>
        /// This singular name still holds many rows, as CustomSortOrder does.
        /// </summary>
        DbSet<EFFinancialCurrency> FinancialCurrency { get; set; }

        DbSet<EFExchangeRate> ExchangeRates { get; set; }

        DbSet<EFRetainedEarning> RetainedEarnings { get; set; }

        DbSet<EFRetainedEarningMapping> RetainedEarningMappings { get; set; }
    }
}
