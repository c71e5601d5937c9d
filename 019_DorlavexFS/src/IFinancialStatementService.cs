/*
 * Gathers five statement sub-services behind one object, so a holder reaches accounts, currencies,
 * year bands, retained earnings and exchange rates.
 */
namespace Dorlavex.FS
{
    public interface IFinancialStatementService
    {
        IStatementAccountService AccountService { get; }

        IFinancialCurrencyService FinancialCurrencyService { get; }

        IFinancialYearBandService FinancialYearBandService { get; }

        IRetainedEarningsMappingService RetainedEarningsMappingService { get; }

        IExchangeRateService ExchangeRateService { get; }
    }
}
