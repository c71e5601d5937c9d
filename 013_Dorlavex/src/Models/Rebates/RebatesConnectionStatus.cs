/*
 * Seven rebates connection outcomes: Success, or a status such as disabled, locked or expired.
 */
namespace Dorlavex.Models.Rebates
{
    public enum RebatesConnectionStatus
    {
        OrganisationDisabled,
        RebatesDisabled,
        Locked,
        NoOrganisation,
        Success,
        TrialExpired,
        Unavailable
    }
}
