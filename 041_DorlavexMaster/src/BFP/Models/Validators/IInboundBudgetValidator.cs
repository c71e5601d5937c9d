/*
 * Validates an incoming Budget model; the void return gives the caller no result value.
 */
namespace Dorlavex.Master.BFP.Models.Validators
{
    public interface IInboundBudgetValidator
    {
        void ValidateAndThrow(Budget model);
    }
}
