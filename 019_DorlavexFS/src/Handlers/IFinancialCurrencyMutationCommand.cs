using Shared.CQS;

namespace Dorlavex.FS.Handlers
{
    /// <summary>
    /// A command that creates or changes a financial currency; validated by FinancialCurrencyValidationDecorator.
    /// </summary>
    public interface IFinancialCurrencyMutationCommand : ICommand
    {
        Models.FinancialCurrency FinancialCurrency { get; }
    }
}
