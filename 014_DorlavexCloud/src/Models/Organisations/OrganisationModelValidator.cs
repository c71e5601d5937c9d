/*
 * Builds the full FluentValidation rule set for an Organisation. It combines the shared Name and
 * Subdomain rules with a required region and billing state, a conditional HubSpot ID, and length
 * caps on the database, SQL login and trial fields. All rules are registered in the constructor.
 */
using FluentValidation;

using Shared.Extensions.Validation;

namespace Dorlavex.Cloud.Models.Organisations
{
    /// <summary>
    /// Validates all core properties of the customer details.
    /// </summary>
    internal class OrganisationModelValidator : AbstractValidator<Organisation>
    {
        private const int DATABASE_MAX_LENGTH = 200;

        public OrganisationModelValidator(bool hubSpotEnabled)
        {
            Include(new OrganisationDetailsValidator());

            RuleFor(organisation => organisation.RegionID).IsRequired();

            RuleFor(org => org.IsBillable).IsRequired();

            // Each validator instance captures its own hubSpotEnabled value. The ID is required
            // only when that flag is true and IsBillable is exactly true, so null or false skips
            // the check.
            RuleFor(org => org.HubSpotID)
                .IsRequired()
                .When(org => hubSpotEnabled && org.IsBillable == true);

            AddDatabasePropertyRules();
            AddTrialPropertyRules();
        }

        private void AddDatabasePropertyRules()
        {
            RuleFor(organisation => organisation.CRMDatabase).HasMaxLength(DATABASE_MAX_LENGTH);
            RuleFor(organisation => organisation.SyncDatabase).HasMaxLength(DATABASE_MAX_LENGTH);
            RuleFor(organisation => organisation.MasterDatabase).HasMaxLength(DATABASE_MAX_LENGTH);
            RuleFor(organisation => organisation.RebatesDatabase).HasMaxLength(DATABASE_MAX_LENGTH);
            RuleFor(organisation => organisation.SqlUsername).HasMaxLength(DATABASE_MAX_LENGTH);
            RuleFor(organisation => organisation.SqlPassword).HasMaxLength(DATABASE_MAX_LENGTH);
        }

        private void AddTrialPropertyRules()
        {
            RuleFor(organisation => organisation.TrialName).HasMaxLength(250);
            RuleFor(organisation => organisation.TrialURL).HasMaxLength(500);
        }
    }
}
