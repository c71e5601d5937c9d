/*
 * Supplies per-brand installer settings: executable file names, whether the licence page shows,
 * and four database names. FromName looks the brand up in a static map. SyncInstallerExecutable
 * appends ".exe" to the stored base, so "EDASyncInstaller" becomes "EDASyncInstaller.exe".
 */
using System.Collections.Generic;

namespace Dorlavex.Branding;

#pragma warning disable CA1720

/// <summary>
/// Brironix uses bare database names such as "CRM" and hides the licence page. Dorlavex prefixes
/// each name with "Dorlavex".
/// </summary>
public record Installers(
    string InstallerExecutable,
    string PrerequisitesExecutable,
    bool ShowLicencePage,
    string SyncInstallerExecutableBase,
    string CrmDatabaseName,
    string MasterDatabaseName,
    string RebatesDatabaseName,
    string SyncDatabaseName
)
{
    internal static Installers FromName(string brandName) => s_map[brandName];

    /// <summary>
    /// Computed on each read rather than stored, so it follows SyncInstallerExecutableBase,
    /// including in copies made with a with-expression.
    /// </summary>
    public string SyncInstallerExecutable => $"{SyncInstallerExecutableBase}.exe";

    /// <summary>
    /// InstallerExecutable and PrerequisitesExecutable keep their ".exe" in the stored value,
    /// unlike SyncInstallerExecutableBase, which is stored without one.
    /// </summary>
    private static readonly Dictionary<string, Installers> s_map = new()
    {
        {
            "Dorlavex",
            new Installers(
                InstallerExecutable: "TelsaTra.exe",
                PrerequisitesExecutable: "Prerequisites.exe",
                ShowLicencePage: true,
                SyncInstallerExecutableBase: "SyncInstaller",
                CrmDatabaseName: "DorlavexCRM",
                MasterDatabaseName: "DorlavexMaster",
                RebatesDatabaseName: "DorlavexRebates",
                SyncDatabaseName: "DorlavexSync"
            )
        },
        {
            "Brironix",
            new Installers(
                InstallerExecutable: "EDAInstaller.exe",
                PrerequisitesExecutable: "EDAPrerequisites.exe",
                ShowLicencePage: false,
                SyncInstallerExecutableBase: "EDASyncInstaller",
                CrmDatabaseName: "CRM",
                MasterDatabaseName: "Master",
                RebatesDatabaseName: "Rebates",
                SyncDatabaseName: "Sync"
            )
        },
    };
}
