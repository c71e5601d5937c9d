/*
 * Declares licence state: the stored key and name, full, viewer, CRM and rebates counts, used and
 * available counts per type, checks before adding users, validation of requested counts given as
 * strings, feature flags, and the ILicences view.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Licencing;

namespace Dorlavex.Master.Contexts
{
    public interface ILicenceSettingContext
    {
        /// <summary>
        /// The CRM and rebates checks take only a user count, while the Dorlavex check also takes a
        /// licence type string.
        /// </summary>
        bool CanAddUsersWithCRMLicence(int numUsers);
        /// <summary>
        /// The type string chooses which Dorlavex licence count is checked.
        /// </summary>
        bool CanAddUsersWithDorlavexLicence(int numUsers, string dorlavexLicenceType);
        bool CanAddUsersWithRebatesLicence(int numUsers);
        int GetAvailableCRMLicencesCount();
        int GetAvailableFullLicencesCount();
        int GetAvailableRebatesLicencesCount();
        int GetAvailableViewerLicencesCount();
        int GetUsedCRMLicencesCount();
        int GetUsedFullLicencesCount();
        int GetUsedRebatesLicencesCount();
        int GetUsedViewerLicencesCount();
        bool IsLicenceKeyValid();
        /// <summary>
        /// Only the full count is required; the viewer, CRM and rebates counts default to null, and
        /// both feature flags default to false.
        /// </summary>
        void SetLicenceKey( string key, string name, int fullCount, int? viewerCount = null, int? crmCount = null, int? rebatesCount = null, bool financialStatements = false, bool budgetingAndForecasting = false );
        /// <summary>
        /// Each validator takes a requested count as text and returns a string result.
        /// </summary>
        string ValidateCRMLicenceCountString(string targetCrmCountString);
        string ValidateFullLicenceCountString(string targetFullCountString);
        string ValidateRebatesLicenceCountString(string targetRebatesCountString);
        string ValidateViewerLicenceCountString(string licenceViewerCount);

        bool Licence_Financial_Statements { get; set; }
        bool Licence_Budgeting_And_Forecasting { get; set; }
        ILicences GetLicences();
        bool IsCRMEnabled { get; }
        bool IsRebatesEnabled { get; }
        int Licence_Count { get; }
        int? Licence_CRM_Count { get; }
        string Licence_Key { get; }
        string Licence_Name { get; }
        int? Licence_Rebates_Count { get; }
        int? Licence_Viewer_Count { get; }
    }
}
