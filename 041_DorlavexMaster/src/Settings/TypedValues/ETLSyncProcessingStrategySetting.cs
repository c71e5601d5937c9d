/*
 * Exposes the global ETL_Sync_Processing_Strategy setting as a SyncProcessingStrategy, with FIFO
 * when the setting is unset, and checks candidate strings against the enum's names.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Processing.Settings;

namespace Dorlavex.Master.Settings.TypedValues;

public class ETLSyncProcessingStrategySetting : GlobalDorlavexMasterSetting<SyncProcessingStrategy>, IETLSyncProcessingStrategySetting
{
    public ETLSyncProcessingStrategySetting(
        ISettingValueRepository masterSettingsRepository)
        : base(masterSettingsRepository, "ETL_Sync_Processing_Strategy")
    {
    }

    /// <summary>
    /// An unset value gives FIFO. Any other value is parsed case-insensitively and throws if it
    /// names no member.
    /// </summary>
    public override SyncProcessingStrategy TypedValue => Value is null ? SyncProcessingStrategy.FIFO : ValueAsEnum<SyncProcessingStrategy>();

    public static Result ValidateValue(string value)
    {
        // Numeric strings are rejected first because Enum.TryParse accepts numbers. IsDefined then
        // rejects any parsed result that matches no declared member, and the failure message lists
        // every member name.
        return Result.SuccessIf(() => !long.TryParse(value, out _) && System.Enum.TryParse(value, true, out SyncProcessingStrategy strategy) && System.Enum.IsDefined(typeof(SyncProcessingStrategy), strategy), $"MUST_BE_ONE_OF:{string.Join(", ", System.Enum.GetNames(typeof(SyncProcessingStrategy)))}");
    }
}
