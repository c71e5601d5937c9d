/*
 * Rules for Name and Subdomain, typed to IOrganisationDetails so that both organisation models can
 * share them.
 */
using FluentValidation;

using Shared.Extensions.Validation;

namespace Dorlavex.Cloud.Models.Organisations
{
    internal class OrganisationDetailsValidator : AbstractValidator<IOrganisationDetails>
    {
        public OrganisationDetailsValidator()
        {
            RuleFor(organisation => organisation.Name)
                .IsRequired()
                .HasMaxLength(200);

            // Needs at least two characters, with a letter first and a letter or digit last:
            // "ab-1" passes, while "a" and "a-" fail.
            RuleFor(organisation => organisation.Subdomain)
                .IsRequired()
                .HasMaxLength(200)
                .MatchesWith("^[a-zA-Z][a-zA-Z0-9-]*[a-zA-Z0-9]$");
        }
    }
}
