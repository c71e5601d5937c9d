/*
 * Wraps any exchange-rate mutation handler and validates the command's rates first, so the inner
 * handler runs only when validation produces no messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Exceptions;
using Dorlavex.FS.Validation;
using Shared.CQS;
using Shared.Validation;

namespace Dorlavex.FS.Handlers.ExchangeRate
{
	public class ExchangeRateValidationDecorator<TCommand> : ICommandHandler<TCommand> where TCommand : IExchangeRateMutationCommand
	{
		private ICommandHandler<TCommand> _decorated;

		public ExchangeRateValidationDecorator(ICommandHandler<TCommand> decorated)
		{
			_decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
		}

		public void Handle(TCommand command)
		{
			Validate(command.ExchangeRates);
			_decorated.Handle(command);
		}

		/// <summary>
		/// Each rate is checked against all the others. A copy of the list without that rate's
		/// index is given to ExchangeRateValidator, so for rates [A, B, C] rate B is validated
		/// against [A, C]. Messages from every rate are collected and thrown together in one
		/// NotValidException.
		/// </summary>
		private static void Validate(ICollection<Models.ExchangeRate> exchangeRates)
		{
			var report = exchangeRates
					.SelectMany((exchangeRate, index) =>
					{
						var exchangeRatesWithoutCurrentRate = new List<Models.ExchangeRate>(exchangeRates);
						exchangeRatesWithoutCurrentRate.RemoveAt(index);
						return new ExchangeRateValidator(exchangeRatesWithoutCurrentRate).ValidateAndReturnMessages(exchangeRate);
					}).ToList();
			if (report.Any())
			{
				throw new NotValidException(new Report((string)null, (string)null, report));
			}
		}
	}
}
