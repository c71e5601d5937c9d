/*
 * Reads exchange rates through a query handler keyed by target currency. Loading them is a plain
 * method that takes a DataTable, the reporting currency and the source currencies.
 */
using System.Collections.Generic;
using System.Data;
using Dorlavex.FS.Handlers.ExchangeRate;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS
{
    public interface IExchangeRateService
    {
        IQueryHandler<GetExchangeRatesByToCurrencyQuery, IEnumerable<ExchangeRate>> GetExchangeRatesByToCurrency { get; }

        void SetExchangeRates(DataTable table, string reportingCurrency, IDictionary<int, string> fromCurrencies, bool baseIsReportingCurrency, int dateIndex);
    }
}
