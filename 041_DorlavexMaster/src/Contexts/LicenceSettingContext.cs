namespace Dorlavex.Master.Contexts;

using System.Linq;
using Abstractions;
using Entities;
using Licencing;
using Settings;
using Shared.Exceptions;

/// <summary>
/// Reads every licence value live from the global settings on each access, so counts and flags
/// reflect the database as it is when read, not when this context was built.
/// </summary>
public class LicenceSettingContext : ILicenceSettingContext
{
    public LicenceSettingContext(IMasterEntities masterEntities, IBaseSettingContext baseSettings, ILicenceHelper licenceHelper)
    {
        BaseSettings = baseSettings;
        MasterEntities = masterEntities;
        LicenceHelper = licenceHelper;
    }

    private IBaseSettingContext BaseSettings { get; }
    private IMasterEntities MasterEntities { get; }
    private ILicenceHelper LicenceHelper { get; }

    public ILicences GetLicences()
    {
        return new Licences
            { Modules = new Modules { BudgetingAndForecasting = Licence_Budgeting_And_Forecasting, FinancialStatements = Licence_Financial_Statements } };
    }

    /// <summary>
    /// Checks if the specified number is less than or equal to the available CRM licence count.
    /// </summary>
    /// <param name="numUsers">The number of users to check for CRM licence availability</param>
    /// <returns>True if the number of users is less than or equal to the available CRM licence count, false otherwise.</returns>
    public bool CanAddUsersWithCRMLicence(int numUsers)
    {
        // -ve check because that permission is already handled by the frontend
        return numUsers <= 0 || numUsers <= GetAvailableCRMLicencesCount();
    }

    /// <summary>
    /// Unlike the CRM and Rebates checks, a negative count is refused here. Type names match
    /// exactly and are case-sensitive; any type other than "None", "Full" or "Viewer" is refused.
    /// </summary>
    public bool CanAddUsersWithDorlavexLicence(int numUsers, string dorlavexLicenceType)
    {
        // No -ve check because that permission is NOT already handled by the frontend and allows//encourages bad data.
        if (numUsers < 0)
        {
            return false;
        }

        switch (dorlavexLicenceType)
        {
            case "None":
                // A user with no licence consumes no seat, so any non-negative number fits.
                return true;
            case "Full":
                return numUsers <= GetAvailableFullLicencesCount();
            case "Viewer":
                return numUsers <= GetAvailableViewerLicencesCount();
            default:
                return false;
        }
    }

    public bool CanAddUsersWithRebatesLicence(int numUsers)
    {
        // -ve check because that permission is already handled by the frontend
        return numUsers <= 0 || numUsers <= GetAvailableRebatesLicencesCount();
    }

    /// <summary>
    /// Gets the number of available CRM licences.
    /// </summary>
    public int GetAvailableCRMLicencesCount()
    {
        // An unset CRM count counts as zero seats. If used seats exceed the licence, the result is
        // negative: 5 licensed and 7 used gives -2.
        return (Licence_CRM_Count ?? 0) - GetUsedCRMLicencesCount();
    }

    /// <summary>
    /// Gets the number of available Dorlavex licences.
    /// </summary>
    public int GetAvailableFullLicencesCount()
    {
        var usedLicences = GetUsedFullLicencesCount();
        // Licence_Count is 0 when the setting is missing or unparsable, so every allocated Full
        // user makes this negative.
        var availableLicences = Licence_Count - usedLicences;
        return availableLicences;
    }

    public int GetAvailableRebatesLicencesCount()
    {
        return (Licence_Rebates_Count ?? 0) - GetUsedRebatesLicencesCount();
    }

    public int GetAvailableViewerLicencesCount()
    {
        return (Licence_Viewer_Count ?? 0) - GetUsedViewerLicencesCount();
    }

    public int GetUsedCRMLicencesCount()
    {
        // Only users matching IsLicenceAllocatedUserLinq are counted; the filter is applied before
        // the CRM flag count, so both run in one database query.
        var numAllocatedAccounts = MasterEntities.EFUsers.Where(EFUser.IsLicenceAllocatedUserLinq()).Count(u => u.CRMLicence);

        return numAllocatedAccounts;
    }

    /// <summary>
    /// Gets the number of active Dorlavex licences that are currently in use.
    /// </summary>
    public int GetUsedFullLicencesCount()
    {
        // Counts on the stored text "Full", so the stored value must match the switch labels in
        // CanAddUsersWithDorlavexLicence exactly.
        return MasterEntities.EFUsers.Where(EFUser.IsLicenceAllocatedUserLinq()).Count(u => u.DorlavexLicence == "Full");
    }

    public int GetUsedRebatesLicencesCount()
    {
        return MasterEntities.EFUsers.Where(EFUser.IsLicenceAllocatedUserLinq()).Count(u => u.RebatesLicence);
    }

    public int GetUsedViewerLicencesCount()
    {
        return MasterEntities.EFUsers.Where(EFUser.IsLicenceAllocatedUserLinq()).Count(u => u.DorlavexLicence == "Viewer");
    }

    public bool IsLicenceKeyValid()
    {
        return LicenceHelper.IsLicenceKeyValid(Licence_Key, Licence_Name, Licence_Count, Licence_Viewer_Count, Licence_CRM_Count, Licence_Rebates_Count,
            Licence_Financial_Statements, Licence_Budgeting_And_Forecasting);
    }

    /// <summary>
    ///     This applies the changes to the backend, so just need to update database so as next time context is instantiated, it is
    ///     valid.
    /// </summary>
    public void SetLicenceKey(string key, string name, int fullCount, int? viewerCount = null, int? crmCount = null, int? rebatesCount = null,
        bool financialStatements = false, bool budgetingAndForecasting = false)
    {
        // Validates the incoming values, not the stored ones, so nothing is written unless the
        // whole new set passes.
        if (!LicenceHelper.IsLicenceKeyValid(key, name, fullCount, viewerCount, crmCount, rebatesCount, financialStatements, budgetingAndForecasting))
        {
            throw new NotValidException();
        }

        // The eight writes are separate calls; if one throws, earlier settings stay changed and
        // the stored set may no longer validate.
        BaseSettings.SetGlobalValue("LicenceKey", key, false);
        BaseSettings.SetGlobalValue("LicenceName", name, false);
        BaseSettings.SetGlobalValue("LicenceCount", fullCount.ToString(), false);
        // A null optional count is passed as a null value, which the count getters read back as
        // null because of their blank check.
        BaseSettings.SetGlobalValue("LicenceViewerCount", viewerCount?.ToString(), false);
        BaseSettings.SetGlobalValue("LicenceCRMCount", crmCount?.ToString(), false);
        BaseSettings.SetGlobalValue("LicenceRebatesCount", rebatesCount?.ToString(), false);
        // bool.ToString gives "True" or "False".
        BaseSettings.SetGlobalValue("LicenceFinancialStatements", financialStatements.ToString(), false);
        BaseSettings.SetGlobalValue("LicenceBudgetingAndForecasting", budgetingAndForecasting.ToString(), false);
    }

    public string ValidateCRMLicenceCountString(string targetCrmCountString)
    {
        // The helper receives the current used count, so a target below seats already in use can
        // be reported.
        return LicenceHelper.ValidateCRMLicenceCountString(targetCrmCountString, GetUsedCRMLicencesCount());
    }

    /// <summary>
    ///     Validates the entered full licence count against the number of currently used licences.
    /// </summary>
    public string ValidateFullLicenceCountString(string targetFullCountString)
    {
        return LicenceHelper.ValidateFullLicenceCountString(targetFullCountString, GetUsedFullLicencesCount());
    }

    public string ValidateRebatesLicenceCountString(string targetRebatesCountString)
    {
        return LicenceHelper.ValidateRebatesLicenceCountString(targetRebatesCountString, GetUsedRebatesLicencesCount());
    }

    public string ValidateViewerLicenceCountString(string licenceViewerCount)
    {
        return LicenceHelper.ValidateViewerLicenceCountString(licenceViewerCount, GetUsedViewerLicencesCount());
    }

    #region Licence settings

    /// <summary>Gets or sets whether the Financial Statements feature is enabled.</summary>
    /// <returns>True/False</returns>
    public bool Licence_Financial_Statements
    {
        // Reads through the current-user feature flag lookup, while the setter and SetLicenceKey
        // write the global value.
        get => BaseSettings.FindFeatureFlagSettingForCurrentUser("LicenceFinancialStatements", false);
        set => BaseSettings.SetGlobalValue_Bool("LicenceFinancialStatements", value);
    }

    public bool Licence_Budgeting_And_Forecasting
    {
        get => BaseSettings.FindGlobalValue_Bool("LicenceBudgetingAndForecasting", false);
        set => BaseSettings.SetGlobalValue_Bool("LicenceBudgetingAndForecasting", value);
    }

    /// <summary>
    /// A module is enabled only when its count is set and positive; an unset count and zero both
    /// disable it.
    /// </summary>
    public bool IsCRMEnabled => (Licence_CRM_Count ?? 0) > 0;
    public bool IsRebatesEnabled => (Licence_Rebates_Count ?? 0) > 0;
    public int Licence_Count
    {
        get
        {
            // A missing or non-numeric value leaves the out variable at 0, so Full seats default
            // to zero rather than throwing.
            int.TryParse(BaseSettings.GetGlobalSettingValueOrDefault("LicenceCount"), out var intLicenceCount);
            return intLicenceCount;
        }
    }
    public int? Licence_CRM_Count
    {
        get
        {
            var crmCountString = BaseSettings.GetGlobalSettingValueOrDefault("LicenceCRMCount");
            // Blank means the module is unlicensed, which is reported as null rather than 0.
            if (string.IsNullOrWhiteSpace(crmCountString))
            {
                return null;
            }

            // Non-blank but unparsable text yields 0, not null, so IsCRMEnabled is false while the
            // count is not null.
            int.TryParse(crmCountString, out var crmCount);
            return crmCount;
        }
    }
    public string Licence_Key => BaseSettings.GetGlobalSettingValueOrDefault("LicenceKey");
    public string Licence_Name => BaseSettings.GetGlobalSettingValueOrDefault("LicenceName");
    public int? Licence_Rebates_Count
    {
        get
        {
            var rebatesCountString = BaseSettings.GetGlobalSettingValueOrDefault("LicenceRebatesCount");
            if (string.IsNullOrWhiteSpace(rebatesCountString))
            {
                return null;
            }

            // Unparsable text yields 0 rather than null.
            int.TryParse(rebatesCountString, out var rebatesCount);
            return rebatesCount;
        }
    }

    public int? Licence_Viewer_Count
    {
        get
        {
            var viewerCountString = BaseSettings.GetGlobalSettingValueOrDefault("LicenceViewerCount");
            if (string.IsNullOrWhiteSpace(viewerCountString))
            {
                return null;
            }

            // Unparsable text yields 0 rather than null.
            int.TryParse(viewerCountString, out var viewerCount);
            return viewerCount;
        }
    }

    #endregion
}
