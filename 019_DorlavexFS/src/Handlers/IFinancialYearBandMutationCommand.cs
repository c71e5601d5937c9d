using Shared.CQS;

namespace Dorlavex.FS.Handlers
{
    /// <summary>
    /// A command that creates or changes a financial year band; validated by FinancialYearBandValidationDecorator.
    /// </summary>
    public interface IFinancialYearBandMutationCommand : ICommand
    {
        Models.FinancialYearBand FinancialYearBand { get; }
    }
}
