/*
 * Budget-name rule shared as an extension on FluentValidation rule builders, used by
 * InboundBudgetValidator for Budget.Name.
 */
using FluentValidation;
using Shared.Extensions.Validation;

namespace Dorlavex.Master.BFP.Models.Validators
{
    #pragma warning disable CS1591
    
    internal static class SharedValidation
    {
        #region BudgetNameValidation
        /// <summary>
        /// Requires a name of at most 50 characters containing none of backslash, pipe, @, !, ?, ~
        /// or &lt;; e.g. Q1 Plan passes and Plan! fails.
        /// </summary>
        public static IRuleBuilderOptions<T, string> BudgetNameValidation<T>(this IRuleBuilder<T, string> rule) => 
            rule.IsRequired().MatchesWith(@"^[^\\|@!?~<]*$").HasMaxLength(50);
        #endregion
    }
    
    #pragma warning restore CS1591
}
