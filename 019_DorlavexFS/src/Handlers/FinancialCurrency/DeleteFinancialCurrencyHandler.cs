/*
 * Removes a financial currency by ID when one exists; an unknown ID is ignored without error, and
 * the removal is only staged until the caller saves.
 */
using Dorlavex.FS.Entities;
using Shared.CQS;
using System.Data.Entity;

namespace Dorlavex.FS.Handlers.FinancialCurrency
{
	public class DeleteFinancialCurrencyHandler : ICommandHandler<DeleteFinancialCurrencyCommand>
	{
		private readonly DbSet<EFFinancialCurrency> _dbFinancialCurrency;

		public DeleteFinancialCurrencyHandler(DbSet<EFFinancialCurrency> dbFinancialCurrency)
		{
			_dbFinancialCurrency = dbFinancialCurrency;
		}

		public void Handle(DeleteFinancialCurrencyCommand financialCurrencyCommand)
		{
			var entityToRemove = _dbFinancialCurrency.Find(financialCurrencyCommand.FinancialCurrencyID);
			if (entityToRemove != null)
			{
				_dbFinancialCurrency.Remove(entityToRemove);
			}
		}
	}
}
