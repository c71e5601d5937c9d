/*
 * Checks a FinancialCurrency with FluentValidation rules that are built once, at construction. Its
 * DatabaseID must not appear among the other currencies passed to the constructor. Its measure,
 * dimension, reporting currency and translation reserve fields are each capped in length.
 * SetUpRules is called from the base constructor, so OtherModels is read only inside lambdas that
 * run at validation time.
 */
using FluentValidation;
using Dorlavex.FS.Models;
using Shared.Extensions.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FS.Validation
{
    public class FinancialCurrencyValidator : SingularModelValidator<FinancialCurrency>
    {
        /// <summary>
        /// One cap is shared by LocalMeasure, LocalDimension, ReportingMeasure and
        /// ReportingCurrency.
        /// </summary>
        private const int MAX_LENGTH_MEASURES_AND_DIMENSIONS = 50;
        private const int MAX_LENGTH_TRANSLATION_RESERVE_ACCOUNT_CODE = 50;

        public FinancialCurrencyValidator(IEnumerable<FinancialCurrency> otherFinancialCurrencies) : base(otherFinancialCurrencies)
        {
        }

        protected override void SetUpRules()
        {
            RulesForDatabaseID();
            RulesForLocalMeasure();
            RulesForLocalDimension();
            RulesForReportingMeasure();
            RulesForReportingCurrency();
            RulesForTranslationReserveAccountCode();
        }

        private void RulesForDatabaseID()
        {
            // Fails with NOT_UNIQUE when another currency has the same ID. For example, if the
            // others hold IDs 1 and 2, ID 2 is rejected and ID 3 passes. The currency being
            // checked must not itself be in OtherModels, or it always clashes with itself.
            RuleFor(currency => currency.DatabaseID)
                .Must(value => !OtherModels.Select(financialCurrency => financialCurrency.DatabaseID).Contains(value))
                .WithMessage("NOT_UNIQUE");

        }

        private void RulesForLocalMeasure()
        {
            RuleFor(financialCurrency => financialCurrency.LocalMeasure)
                .HasMaxLength(MAX_LENGTH_MEASURES_AND_DIMENSIONS);
        }

        private void RulesForLocalDimension()
        {
            RuleFor(financialCurrency => financialCurrency.LocalDimension)
                .HasMaxLength(MAX_LENGTH_MEASURES_AND_DIMENSIONS);
        }

        private void RulesForReportingMeasure()
        {
            RuleFor(financialCurrency => financialCurrency.ReportingMeasure)
                .HasMaxLength(MAX_LENGTH_MEASURES_AND_DIMENSIONS);
        }

        private void RulesForReportingCurrency()
        {
            RuleFor(financialCurrency => financialCurrency.ReportingCurrency)
                .HasMaxLength(MAX_LENGTH_MEASURES_AND_DIMENSIONS);
        }

        private void RulesForTranslationReserveAccountCode()
        {
            // The property checked is TranslationReserveCode, and its limit comes from its own
            // constant.
            RuleFor(financialCurrency => financialCurrency.TranslationReserveCode)
                .HasMaxLength(MAX_LENGTH_TRANSLATION_RESERVE_ACCOUNT_CODE);
        }
    }
}
