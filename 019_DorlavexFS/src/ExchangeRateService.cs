/*
 * Turns a table of dated rate columns into exchange-rate models and saves them through a command
 * chain that nests authorisation, validation and a unit of work around the create handler.
 * SetExchangeRates first normalises every row and listed column, then hands the whole list to one
 * command. The context and requestor are passed in and shared by every handler built here.
 */
using System;
using Shared.CQS;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Handlers;
using Dorlavex.FS.Handlers.ExchangeRate;
using Dorlavex.FS.Mapping;
using Dorlavex.FS.Models;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.SharedModels;

namespace Dorlavex.FS
{
    public class ExchangeRateService : IExchangeRateService
    {
        private readonly IFSEntities _fsEntities;
        private readonly IAuthorisationRequestor _authorisationRequestor;

        public ExchangeRateService(IFSEntities fsEntities, IAuthorisationRequestor authorisationRequestor)
        {
            _fsEntities = fsEntities;
            _authorisationRequestor = authorisationRequestor;
        }

        public ICommandHandler<CreateNewExchangeRatesCommand>
            CreateNewExchangeRates => new AuthoriseUserForFinancialStatementsManagementAction<CreateNewExchangeRatesCommand>(
            new ExchangeRateValidationDecorator<CreateNewExchangeRatesCommand>(
            new CommandUnitOfWorkDecorator<CreateNewExchangeRatesCommand, IFSEntities>(
                _fsEntities, new CreateNewExchangeRatesHandler(_fsEntities.ExchangeRates, Mapper.Instance)
                )), _authorisationRequestor);

        public IQueryHandler<GetExchangeRatesByToCurrencyQuery, IEnumerable<ExchangeRate>> GetExchangeRatesByToCurrency =>
            new GetExchangeRatesByToCurrencyHandler(_fsEntities.ExchangeRates, Mapper.Instance);

        /// <summary>
        /// Each row yields one rate per entry in fromCurrencies, whose key is the column index and
        /// whose value is the currency code; 3 rows and 2 currencies give 6 models, all with
        /// ToCurrency set to reportingCurrency.
        /// </summary>
        public ICollection<ExchangeRate> GetNormalisedExchangeRates(DataTable table, string reportingCurrency, IDictionary<int, string> fromCurrencies, bool baseIsReportingCurrency, int dateIndex)
        {
            return table.Rows.Cast<DataRow>()
                        .SelectMany(row =>
                        {
                            // The date column must hold a non-null DateTime, or Field throws.
                            var date = row.Field<DateTime>(dateIndex);

                            return fromCurrencies.Select(fromCurrency =>
                            {
                                var columnIndex = fromCurrency.Key;
                                // With baseIsReportingCurrency false, a rate of 0.8 becomes 1m /
                                // 0.8m = 1.25; a zero rate then throws DivideByZeroException.
                                var rate = Convert.ToDecimal(row[columnIndex]);

                                // SQL Server returns those rates against the reporting currency, so we need to invert them to make them relative to their own currency.
                                var normalisedExchangeRate = baseIsReportingCurrency
                                    ? rate
                                    : 1m / rate;

                                return new ExchangeRate
                                {
                                    Date = date,
                                    Rate = normalisedExchangeRate,
                                    FromCurrency = fromCurrency.Value,
                                    ToCurrency = reportingCurrency
                                };
                            });
                        })
                        .ToList();
        }

        public void SetExchangeRates(DataTable table, string reportingCurrency, IDictionary<int, string> fromCurrencies, bool baseIsReportingCurrency, int dateIndex)
        {
            // ToList inside the normalising call builds the full list before the command runs, so
            // a bad cell fails before anything reaches the handler.
            var models = GetNormalisedExchangeRates(table, reportingCurrency, fromCurrencies, baseIsReportingCurrency, dateIndex);

            CreateNewExchangeRates.Handle(new CreateNewExchangeRatesCommand { ExchangeRates = models });
        }
    }
}
