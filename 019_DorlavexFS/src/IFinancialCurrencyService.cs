/*
 * Groups the financial currency handlers: create, update and delete commands, a query for one
 * currency by database id, and a parameterless query returning every currency, for which the
 * caller builds no query object.
 */
using System.Collections.Generic;
using Dorlavex.FS.Handlers.FinancialCurrency;
using Dorlavex.FS.Models;
using Shared.CQS;

namespace Dorlavex.FS
{
    public interface IFinancialCurrencyService
    {
        ICommandHandler<CreateNewFinancialCurrencyCommand> CreateNewFinancialCurrency { get; }

        ICommandHandler<UpdateFinancialCurrencyCommand> UpdateFinancialCurrency { get; }

        ICommandHandler<DeleteFinancialCurrencyCommand> DeleteFinancialCurrency { get; }

        IQueryHandler<GetFinancialCurrencyByDatabaseIDQuery, FinancialCurrency> GetFinancialCurrencyByDatabaseID { get; }

        IParameterlessQueryHandler<IEnumerable<FinancialCurrency>> GetAllFinancialCurrencies { get; }
    }
}
