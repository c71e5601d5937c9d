using System.Collections.Generic;
using Shared.CQS;

namespace Dorlavex.FS.Handlers
{
    /// <summary>
    /// A command that adds exchange rates; validated by ExchangeRateValidationDecorator.
    /// </summary>
    public interface IExchangeRateMutationCommand : ICommand
    {
        ICollection<Models.ExchangeRate> ExchangeRates { get; }
    }
}
