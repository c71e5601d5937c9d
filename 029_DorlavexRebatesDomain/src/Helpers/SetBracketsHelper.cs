/*
 * Checks the brackets in a list one at a time against the calculation result repository. It
 * reports the first bracket that already has transactions as a single error, which carries that
 * bracket's rule id and its row index in the list. An empty list, or a list with no referenced
 * bracket, gives an empty error list.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Services;

namespace Dorlavex.Rebates.Domain.Helpers
{
    public class SetBracketsHelper : ISetBracketsHelper
    {
        private readonly ICalculationResultRepository _calculationResultRepository;

        public SetBracketsHelper(ICalculationResultRepository calculationResultRepository)
        {
            _calculationResultRepository = calculationResultRepository;
        }

        public async Task<ImmutableList<Error>> CheckBracketsCanBeChanged(
            IList<Bracket> currentBrackets)
        {
            var errors = ImmutableList.CreateBuilder<Error>();
            
            for (var i = 0; i < currentBrackets.Count; i++)
            {
                // Get calculation results for the bracket(s).
                // If any results exist with the brackets then do not allow changes.
                if (await _calculationResultRepository.GetTransactionsExistForBracketAsync(currentBrackets[i].Id))
                {
                    errors.Add(Errors.Rule.BracketIsReferencedByCalculationResults(
                        ruleId: currentBrackets[i].RuleId,
                        row: i));

                    // Stops at the first hit: for brackets [A, B, C] where B and C are referenced,
                    // there is one error with row 1 and C is never queried.
                    break;
                }
            }

            return errors.ToImmutable();
        }
    }
}
