/*
 * Maps the command's currency model to an entity and adds it to the set. Nothing checks for an
 * existing row here, and saving is left to the caller.
 */
using AutoMapper;
using Dorlavex.FS.Entities;
using Shared.CQS;
using System.Data.Entity;

namespace Dorlavex.FS.Handlers.FinancialCurrency
{
	public class CreateNewFinancialCurrencyHandler : ICommandHandler<CreateNewFinancialCurrencyCommand>
	{
		private readonly DbSet<EFFinancialCurrency> _dbFinancialCurrency;
		private readonly IMapper _mapper;

		public CreateNewFinancialCurrencyHandler(DbSet<EFFinancialCurrency> dbFinancialCurrency, IMapper mapper)
		{
			_dbFinancialCurrency = dbFinancialCurrency;
			_mapper = mapper;
		}

		public void Handle(CreateNewFinancialCurrencyCommand command)
		{
			var entity = _mapper.Map<EFFinancialCurrency>(command.FinancialCurrency);
			_dbFinancialCurrency.Add(entity);
		}
	}
}
