namespace Dorlavex.Master.Settings
{
    /// <summary>
    /// Reads setting values from the master database: global (no user, no database), for the current user,
    /// or for a database. A missing setting gives null (default for the typed reads).
    /// </summary>
    public interface ISettingValueRepository
    {
        string GetGlobalSettingValueOrDefault(string name);
        T GetGlobalSettingValueOrDefault<T>(string name);
        string GetCurrentUserSettingValueOrDefault(string name);
        T GetCurrentUserSettingValueOrDefault<T>(string name);
        string GetDatabaseSettingValueOrDefault(string name, int databaseID);
        T GetDatabaseSettingValueOrDefault<T>(string name, int databaseID);
    }
}
