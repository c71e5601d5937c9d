namespace Dorlavex.Master.Settings.TypedValues;

/// <summary>
/// The values of a database's next-gen ETL feature flag (013 NextGenETLSetting); the stored text is a member name.
/// None is the default.
/// </summary>
public enum NextGenETLSettingValue
{
    None,
    CompareEtls,
    RunNextGenETLs,
    All,
    SdkServerless,
    ContainerServerless
}
