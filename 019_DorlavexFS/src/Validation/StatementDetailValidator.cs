/*
 * Validates one statement detail row against its sibling rows, using an injected expression
 * validator. Sequence, identifier and name must not repeat among OtherModels, so the row itself
 * must be left out of that collection.
 */
using FluentValidation;
using Dorlavex.FS.Models;
using Shared.Extensions;
using Shared.Extensions.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FS.Validation
{
    internal class StatementDetailValidator : SingularModelValidator<StatementDetail>
    {
        public StatementDetailValidator(
            IEnumerable<StatementDetail> otherStatementDetails,
            IExpressionValidator expressionValidator) : base(otherStatementDetails)
        {
            // Set after the base constructor has already run SetUpRules; this works because the
            // rules read ExpressionValidator inside lambdas at validation time.
            this.ExpressionValidator = expressionValidator ?? throw new ArgumentNullException(nameof(expressionValidator));

        }

        public IExpressionValidator ExpressionValidator { get; }

        protected override void SetUpRules()
        {
            RulesForExpression();
            RulesForIdentifier();
            RulesForName();

            // Type must be exactly one of five strings, compared case-sensitively, so calculation
            // in lower case fails.
            RuleFor(statementDetail => statementDetail.Type)
                .IsRequired()
                .Must(type =>
                      type == "Calculation" ||
                      type == "Group" ||
                      type == "Balance" ||
                      type == "Spacer" ||
                      type == "Heading")
                .WithMessage("DETAIL_TYPE_MUST_BE_CALCULATION_GROUP_OR_BALANCE");

            RuleFor(statementDetail => statementDetail.Sequence)
                .Must(value => !OtherModels.Select(sd => sd.Sequence).Contains(value))
                .WithMessage("NOT_UNIQUE");
        }

        private void RulesForExpression()
        {
            // The 256 cap applies to every row type, not only calculations.
            RuleFor(statementDetail => statementDetail.Expression)
                .HasMaxLength(256);

            When(sd => sd.IsCalculation, () =>
            {
                RuleFor(statementDetail => statementDetail.Expression)
                    .IsRequired()
                    .DependentRules(() =>
                    {
                        RuleFor(statementDetail => statementDetail.Expression)
                            .Must((sd, _) => this.ExpressionValidator.ExpressionSyntaxIsValid(sd))
                            .When(sd => sd.IsCalculation)
                            .WithMessage("CALCULATION_SYNTAX_IS_NOT_VALID");

                        RuleFor(statementDetail => statementDetail.Expression)
                            .Must((sd, _) => this.ExpressionValidator.ExpressionIdentifiersExist(sd, this.OtherModels))
                            .When(sd => sd.IsCalculation)
                            .WithMessage("ONE_OR_MORE_EXPRESSION_PARAMETERS_DO_NOT_EXIST");
                    });
            });
        }

        private void RulesForIdentifier()
        {
            // Identifiers are 1 to 32 lowercase ASCII letters. For example, revenue passes, while
            // Revenue, gross2 and net_sales fail the pattern.
            RuleFor(statementDetail => statementDetail.Identifier)
                .IsRequired()
                .HasMaxLength(32)
                .MatchesWith("^[a-z]+$");

            RuleFor(statementDetail => statementDetail.Identifier)
                .Must(value => !OtherModels.Select(sd => sd.Identifier).Contains(value))
                .WithMessage("NOT_UNIQUE");
        }

        private void RulesForName()
        {
            // Unless applies only to IsRequired before it, so spacer rows may omit Name, but any
            // name given is still capped at 100.
            RuleFor(statementDetail => statementDetail.Name)
                .IsRequired()
                    .Unless(sd => sd.Type == "Spacer")
                .HasMaxLength(100);

            // Names clash ignoring case, so Revenue conflicts with an existing revenue. Null or
            // empty names skip the check, so several unnamed spacers don't clash.
            RuleFor(statementDetail => statementDetail.Name)
                .Must(value => !OtherModels.Select(sd => sd.Name).Contains(value, StringComparison.InvariantCultureIgnoreCase))
                .When(sd => !string.IsNullOrEmpty(sd.Name))
                .WithMessage("NOT_UNIQUE");
        }
    }
}
