using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Rebates.Models
{
    /// <summary>
    /// Merges per-period bracket results into one result for each distinct bracket.
    /// </summary>
    public class CalculationResults
    {
        public CalculationBracket FinalBracket { get; set; }

        public IList<IEnumerable<CalculationBracketResult>> PeriodResults { get; set; }

        /// <summary>
        /// Entries that share Bracket, Retrospective and ProRata are summed into one entry. For
        /// example, bracket A with fixed 10 in period one and fixed 5 in period two gives one
        /// bracket A with fixed 15.
        /// </summary>
        public IEnumerable<CalculationBracketResult> GetBracketResults(bool onlyFinalPeriod = false)
        {
            var calcBracketResults = new List<CalculationBracketResult>();

            var results = PeriodResults;

            // Only the last period is used here. Last() throws when PeriodResults is empty.
            if (onlyFinalPeriod)
            {
                results = new List<IEnumerable<CalculationBracketResult>>
                {
                    results.Last()
                };
            }

            foreach (var period in results)
            {
                foreach (var bracketResult in period)
                {
                    // The match key is all three fields together, so results that differ in any
                    // one of them stay separate.
                    var r = calcBracketResults.FirstOrDefault(result =>
                        result.Bracket == bracketResult.Bracket && result.Retrospective == bracketResult.Retrospective &&
                        result.ProRata == bracketResult.ProRata);

                    if (r == null)
                    {
                        r = new CalculationBracketResult
                        {
                            Bracket = bracketResult.Bracket,
                            Retrospective = bracketResult.Retrospective,
                            ProRata = bracketResult.ProRata
                        };
                        calcBracketResults.Add(r);
                    }

                    r.FixedAmount += bracketResult.FixedAmount;
                    r.PercentageAmount += bracketResult.PercentageAmount;
                    r.TransactionAmount += bracketResult.TransactionAmount;
                    r.TransactionQuantity += bracketResult.TransactionQuantity;
                    // Details from each merged period are appended in period order.
                    r.TransactionDetails = r.TransactionDetails.Concat(bracketResult.TransactionDetails).ToList();
                }
            }

            return calcBracketResults;
        }
    }
}
