/*
 * Declares per-database setting reads and writes; each lookup has an OrNone twin returning Maybe
 * and WithoutAuth_ twins, and SetDatabaseValue takes name and value before the database id.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    public interface IDatabaseSettingsContext
    {
        Setting GetByDatabaseAndName( int databaseID, string settingName );
        Maybe<Setting> GetByDatabaseAndNameOrNone( int databaseID, string settingName );
        void SetDatabaseValue( string name, string value, int databaseID );
        Setting WithoutAuth_GetByDatabaseAndName( int databaseID, string settingName );
        Maybe<Setting> WithoutAuth_GetByDatabaseAndNameOrNone( int databaseID, string settingName );
    }
}
