/*
 * Three reasons a database data request can fail: no access, no such database, or an internal
 * error.
 */
namespace Dorlavex.Controllers.API.Databases.Query
{
    public enum DatabaseDataErrorReason
    {
        DatabaseNotAuthorized,
        DatabaseDoesNotExist,
        InternalError
    }
}
