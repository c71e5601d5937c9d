/*
 * Calculation states held in one byte; the explicit numbers are what rows store, so keep them.
 */
namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Values of RBTCalculation.Status.
    /// </summary>
    public enum CalculationStatus : byte
    {
        Queued = 0,
        Running = 1,
        Success = 2,
        Failure = 3,
        Cancelled = 4,
        Posting = 5
    }
}
