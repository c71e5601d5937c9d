/*
 * Reads the physical file settings of one database from the settings context, keyed by DatabaseID
 * and setting name. Each property queries the context again on every access. Paths are normalised
 * to end with exactly one backslash, and size limits are read as positive whole numbers of
 * gigabytes.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Shared.Units;

namespace Dorlavex.Master.Helpers.DatabaseBuild.PhysicalDatabase;

public class PhysicalDatabaseSettings : IPhysicalDatabaseSettings
{
    IDatabaseSettingsContext DatabaseSettingsContext { get; }
    int DatabaseID { get; }

    public PhysicalDatabaseSettings(IDatabaseSettingsContext databaseSettings, int databaseID)
    {
        DatabaseSettingsContext = databaseSettings;
        DatabaseID = databaseID;
    }

    public Maybe<string> MDFPath => DatabaseSettingsContext.GetByDatabaseAndNameOrNone(DatabaseID, "MDFPath")
        .Map(s => !s.HasValue ? null : $"{s.Value.TrimEnd('\\')}\\");

    public Maybe<InformationSize> MaxDataSize => DatabaseSettingsContext.GetByDatabaseAndNameOrNone(DatabaseID, "MaxDataSizeGB")
            .Bind(s => s.AsPositiveIntegerOrNone)
            .Map(s => s.Gigabytes());

    public Maybe<string> LDFPath => DatabaseSettingsContext.GetByDatabaseAndNameOrNone(DatabaseID, "LDFPath")
        .Map(s => !s.HasValue ? null : $"{s.Value.TrimEnd('\\')}\\");
    
    public Maybe<InformationSize> MaxLogSize => DatabaseSettingsContext.GetByDatabaseAndNameOrNone(DatabaseID, "MaxLogSizeGB")
            .Bind(s => s.AsPositiveIntegerOrNone)
            .Map(s => s.Gigabytes());

    /// <summary>
    /// Writes the default, as a whole number of gigabytes, for each limit that reads as None.
    /// Because invalid values also read as None, they are overwritten too, while valid values are
    /// kept.
    /// </summary>
    public void EnsureMaxFileSizesExist(InformationSize defaultMaxFileSize)
    {
        if (MaxDataSize.HasNoValue) { DatabaseSettingsContext.SetDatabaseValue("MaxDataSizeGB", defaultMaxFileSize.InGigabytes.ToString(), DatabaseID); }
        if (MaxLogSize.HasNoValue) { DatabaseSettingsContext.SetDatabaseValue("MaxLogSizeGB", defaultMaxFileSize.InGigabytes.ToString(), DatabaseID); }
    }
}
