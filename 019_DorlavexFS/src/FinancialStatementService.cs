/*
 * Groups five already-built statement services behind one object so callers receive them through a
 * single dependency; it adds no behaviour of its own.
 */
namespace Dorlavex.FS
{
    public class FinancialStatementService : IFinancialStatementService
    {
        /// <summary>
        /// Arguments are stored as given with no null checks, so a null service surfaces only when
        /// a caller uses that property.
        /// </summary>
        public FinancialStatementService(IStatementAccountService accountService, IFinancialCurrencyService financialCurrencyService, IFinancialYearBandService financialYearBandService, IExchangeRateService exchangeRateService, IRetainedEarningsMappingService retainedEarningsMappingService)
        {
            AccountService = accountService;
            FinancialCurrencyService = financialCurrencyService;
            FinancialYearBandService = financialYearBandService;
            ExchangeRateService = exchangeRateService;
            RetainedEarningsMappingService = retainedEarningsMappingService;
        }

        public IStatementAccountService AccountService { get; }
        public IFinancialCurrencyService FinancialCurrencyService { get; }
        public IFinancialYearBandService FinancialYearBandService { get; }
        public IExchangeRateService ExchangeRateService { get; }
        public IRetainedEarningsMappingService RetainedEarningsMappingService { get; }
    }
}
