/*
 * Generates and checks licence keys from a name and per-licence counts and module flags, and
 * validates requested counts against used counts, returning strings.
 */
namespace Dorlavex.Master.Licencing
{
    public interface ILicenceHelper
    {
        string GenerateLicenceKey(string name, int fullCount, int? viewerCount = null, int? crmCount = null, int? rebatesCount = null,
            bool financialStatements = false, bool budgetingAndForecasting = false);
        /// <summary>
        /// Mirrors GenerateLicenceKey's parameters and defaults, so a caller that omits the
        /// optional arguments passes nulls and falses in both calls.
        /// </summary>
        bool IsLicenceKeyValid(string key, string name, int fullCount, int? viewerCount = null, int? crmCount = null, int? rebatesCount = null,
            bool financialStatements = false, bool budgetingAndForecasting = false);
        /// <summary>
        /// Each validator takes the requested count as unparsed text plus the count already in use,
        /// and returns a string.
        /// </summary>
        string ValidateFullLicenceCountString(string targetFullCountString, int usedFullCount);
        string ValidateViewerLicenceCountString(string licenceViewerCountString, int usedViewerCount);
        string ValidateCRMLicenceCountString(string targetCrmCountString, int usedCrmCount);
        string ValidateRebatesLicenceCountString(string targetRebatesCountString, int usedRebatesCount);
    }
}
