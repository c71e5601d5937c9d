using FluentValidation;

using Dorlavex.Cloud.Entities;

using System.Data.Entity;

using Organisation = Dorlavex.Cloud.Models.Organisation;

namespace Dorlavex.Cloud.Models.Organisations
{
    /// <summary>
    /// Used to ensure the core detail of the organisation are valid and unique.
    /// </summary>
    internal class ContextValidator : AbstractValidator<Organisation>
    {
        /// <summary>
        /// Runs the field rules together with the uniqueness checks against the stored
        /// organisations.
        /// </summary>
        public ContextValidator(DbSet<Entities.Organisation> currentOrganisations, bool hubSpotEnabled)
        {
            Include(new OrganisationModelValidator(hubSpotEnabled));
            Include(new UniqueOrganisationValidator(currentOrganisations));
        }
    }
}
