/*
 * Checks each model's Name and Subdomain against the matching property of the existing
 * organisation entities in the given DbSet, using the IsUnique extension. ContextValidator pairs
 * these rules with the model rules.
 */
using FluentValidation;

using Dorlavex.Cloud.Entities;

using Shared.Extensions.Validation;

using System.Data.Entity;

using Organisation = Dorlavex.Cloud.Models.Organisation;

namespace Dorlavex.Cloud.Models.Organisations
{
    internal class UniqueOrganisationValidator : AbstractValidator<Organisation>
    {
        public UniqueOrganisationValidator(DbSet<Entities.Organisation> currentOrganisations)
        {
            RuleFor(organisation => organisation.Name)
                .IsUnique(currentOrganisations, organisation => organisation.Name);

            RuleFor(organisation => organisation.Subdomain)
                .IsUnique(currentOrganisations, organisation => organisation.Subdomain);
        }
    }
}
