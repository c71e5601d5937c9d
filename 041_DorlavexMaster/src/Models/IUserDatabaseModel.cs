/*
 * Links a user ID to a database ID with a nullable default period, restriction XML and a
 * sub-database name, under an audit log type label.
 */
using Dorlavex.Master.Attributes;

namespace Dorlavex.Master.Models
{
    [AuditLogType("USER DATABASE")]
    public interface IUserDatabaseModel
    {
        int DatabaseID { get; set; }
        int? DefaultPeriodID { get; set; }
        string RestrictionXml { get; set; }
        int UserID { get; set; }
        string SubDatabaseName { get; set; }
    }
}
