/*
 * Seven application areas, from root and administration to CRM, rebates, MBA and licence.
 */
namespace Dorlavex.ViewModels
{
    public enum Area
    {
        Root,
        Administration,
        CRM,
        CRMAdministration,
        Rebates,
        MBA,
        License,
    }
}
