/*
 * Copies an edited currency model onto the stored entity that has the same ID, so the context
 * records the changes for the caller's next save.
 */
using AutoMapper;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Models;
using Shared.CQS;
using System.Data.Entity;

namespace Dorlavex.FS.Handlers.FinancialCurrency
{
	public class UpdateFinancialCurrencyHandler : ICommandHandler<UpdateFinancialCurrencyCommand>
	{
		private readonly DbSet<EFFinancialCurrency> _dbFinancialCurrency;
		private readonly IMapper _mapper;

		public UpdateFinancialCurrencyHandler(DbSet<EFFinancialCurrency> dbFinancialCurrency, IMapper mapper)
		{
			_dbFinancialCurrency = dbFinancialCurrency;
			_mapper = mapper;
		}

		public void Handle(UpdateFinancialCurrencyCommand command)
		{
			var entityToUpdate = _dbFinancialCurrency.Find(command.FinancialCurrency.ID);
			// Mapping onto the found instance changes its properties in place, which keeps the
			// entity tracked; mapping to a new object would leave the stored row unchanged.
			_mapper.Map(command.FinancialCurrency, entityToUpdate);
		}
	}
}
