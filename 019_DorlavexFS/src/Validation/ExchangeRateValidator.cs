/*
 * Validates an exchange rate. The date, both currencies and the rate are required, and no other
 * rate may have the same from currency, to currency and calendar day. A failure of the uniqueness
 * rule carries the NOT_UNIQUE message.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Dorlavex.FS.Models;
using Shared.Extensions.Validation;

namespace Dorlavex.FS.Validation
{
    public class ExchangeRateValidator : SingularModelValidator<ExchangeRate>
    {
        /// <summary>
        /// No external validator factories are passed to the base.
        /// </summary>
        public ExchangeRateValidator(IEnumerable<ExchangeRate> otherModels)
            : base(otherModels, null)
        {
        }

        protected override void SetUpRules()
        {
            RulesForDate();

            RulesForFromCurrency();

            RulesForToCurrency();

            RulesForRate();

            RulesForUniqueness();
        }

        private void RulesForDate()
        {
            RuleFor(exchangeRate => exchangeRate.Date)
                .IsRequired();
        }

        private void RulesForFromCurrency()
        {
            RuleFor(exchangeRate => exchangeRate.FromCurrency)
                .IsRequired();
        }

        private void RulesForToCurrency()
        {
            RuleFor(exchangeRate => exchangeRate.ToCurrency)
                .IsRequired();
        }

        private void RulesForRate()
        {
            RuleFor(exchangeRate => exchangeRate.Rate)
                .IsRequired();
        }

        private void RulesForUniqueness()
        {
            // Dates are compared by day, month and year only. Two EUR to USD rates at 09:00 and
            // 17:00 on the same day therefore clash, while a USD to EUR rate on that day does not,
            // since direction matters. OtherModels must exclude the rate being checked.
            RuleFor(exchangeRate => exchangeRate)
                .Must(exchangeRate => !this.OtherModels.ToList().Any(otherModel => otherModel.FromCurrency == exchangeRate.FromCurrency &&
                                                                             otherModel.ToCurrency == exchangeRate.ToCurrency &&
                                                                             otherModel.Date.Day == exchangeRate.Date.Day &&
                                                                             otherModel.Date.Month == exchangeRate.Date.Month &&
                                                                             otherModel.Date.Year == exchangeRate.Date.Year)).WithMessage("NOT_UNIQUE");
        }

    }
}
