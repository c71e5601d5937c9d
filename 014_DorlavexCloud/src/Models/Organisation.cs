/*
 * Defines the data models for organisations, profiles and settings, regions, solutions, SQL
 * servers, users and usage records. The annotation limits report coded messages such as
 * "MAX_LENGTH:{1}", where {1} is filled with the limit, so a 50-character cap yields
 * "MAX_LENGTH:50". Organisation and UpdateableOrganisation share the IOrganisationDetails shape,
 * so OrganisationDetailsValidator can check Name and Subdomain on either one. The fuller
 * Organisation rules live in OrganisationModelValidator and UniqueOrganisationValidator.
 */
using Dorlavex.Cloud.Models.Organisations;
using Dorlavex.Identity;
using Shared.Models;
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Cloud.Models
{
    /// <summary>
    /// Full organisation record, including database names, connection strings and credentials. The
    /// non-nullable strings are initialised with null! only to satisfy nullable analysis, so they
    /// hold null until they are assigned. OrganisationModelValidator requires RegionID and
    /// IsBillable, and it caps the lengths of the database, SQL login and trial fields.
    /// </summary>
    [Serializable]
    public class Organisation : IOrganisationDetails, IIdentifiable, IConnectionStrings
    {
        public bool? BackupSuccessful { get; set; }

        public string CreatedByUserName { get; set; } = null!;

        public DateTime? CreatedOn { get; set; }

        public string CRMConnectionString { get; set; } = null!;

        /// <summary>
        /// The 200 limit matches DATABASE_MAX_LENGTH in OrganisationModelValidator; change both
        /// together or the two checks will disagree.
        /// </summary>
        [MaxLength(200, ErrorMessage = "MAX_LENGTH:{1}")]
        public string CRMDatabase { get; set; } = null!;

        public Guid? CustomerUUID { get; set; }

        public int? GroupID { get; set; }

        public int ID { get; set; }

        public bool IsDisabled { get; set; }

        public bool IsFrozen { get; set; }

        public bool IsLocked { get; set; }

        public bool LicenceBudgetingAndForecasting { get; set; }

        public int? LicenceCount { get; set; }

        public int? LicenceCRMCount { get; set; }

        public bool LicenceFinancialStatements { get; set; }

        public int? LicenceRebatesCount { get; set; }

        public int? LicenceViewerCount { get; set; }

        public string MasterConnectionString { get; set; } = null!;

        public string MasterDatabase { get; set; } = null!;

        public string ModifiedByUserName { get; set; } = null!;

        public DateTime? ModifiedOn { get; set; }

        public string Name { get; set; } = null!;

        public Guid OrganisationUUID { get; set; }

        public Guid? PartnerUUID { get; set; }

        public string DorlavexPassword { get; set; } = null!;

        public string RebatesConnectionString { get; set; } = null!;

        public string RebatesDatabase { get; set; } = null!;

        public int? RegionID { get; set; }

        public bool? RollbackSuccessful { get; set; }

        public string? SqlPassword { get; set; }

        public int? SqlServerID { get; set; }

        public string SqlUsername { get; set; } = null!;

        public string Subdomain { get; set; } = null!;

        public string SyncConnectionString { get; set; } = null!;

        public string SyncDatabase { get; set; } = null!;

        public DateTime? TrialEnd { get; set; }

        public string? TrialName { get; set; }

        public DateTime? TrialStart { get; set; }
        
        public string TrialURL { get; set; } = null!;

        public bool? UpgradeSuccessful { get; set; }

        public string? DeletedByUserName { get; set; }

        public DateTime? DeletedOn { get; set; }

        /// <summary>
        /// Deletion is flagged here, while DeletedOn and DeletedByUserName are separate nullable
        /// fields that nothing in this class keeps in step with the flag.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// OrganisationModelValidator rejects null here. When HubSpot is enabled, a value of true
        /// also makes HubSpotID required, while false or null leaves it optional.
        /// </summary>
        public bool? IsBillable { get; set; }

        public string? HubSpotID { get; set; }

        public string? Version { get; set; }

    }

    public class Profile
    {
        public int ID { get; set; }

        public bool IsUserProfile { get; set; }

        /// <summary>
        /// Required also rejects an empty or whitespace-only string, and the length is capped at
        /// 50.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? Name { get; set; }
    }

    public class ProfileSetting
    {
        public int ID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? Name { get; set; }

        public int ProfileID { get; set; }

        public bool Value { get; set; }
    }

    public class Region
    {
        public int ID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(200, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? Name { get; set; }
    }

    /// <summary>
    /// A setting can be tied to an organisation, a user, both or neither, because both keys are
    /// nullable. Value is required, so an empty or whitespace-only string fails even though the
    /// type allows null.
    /// </summary>
    public class Setting
    {
        public int  ID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(255, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? Name { get; set; }

        public int? OrganisationID { get; set; }

        public int? UserID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        public string? Value { get; set; }
    }

    public class Solution
    {
        [MaxLength(250, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? Description { get; set; }

        public int ID { get; set; }

        /// <summary>
        /// Stored as raw text with no length cap, unlike Name and Description, which are capped at
        /// 250.
        /// </summary>
        public string? Json { get; set; }

        public int? ModifiedByID { get; set; }

        public DateTime ModifiedOn { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(250, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? Name { get; set; }
    }

    public class SqlServer
    {
        public int ID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? Name { get; set; }

        /// <summary>
        /// Required rejects null on this nullable int. It has no ErrorMessage, so it reports the
        /// attribute's default message rather than a code such as REQUIRED_PROPERTY.
        /// </summary>
        [Required]
        public int? RegionID { get; set; }

        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? Server { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? SqlPassword { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? SqlUsername { get; set; }
    }

    /// <summary>
    /// Editable subset of Organisation without database, credential, trial or audit fields.
    /// OrganisationDetailsValidator can still check its Name and Subdomain through
    /// IOrganisationDetails.
    /// </summary>
    public class UpdateableOrganisation : IOrganisationDetails, IIdentifiable
    {
        public Guid? CustomerUUID { get; set; }

        public int? GroupID { get; set; }

        public int ID { get; set; }

        public bool IsDisabled { get; set; }

        public bool IsFrozen { get; set; }

        public bool IsLocked { get; set; }

        public bool? IsBillable { get; set; }

        public string? HubSpotID { get; set; }

        public bool LicenceBudgetingAndForecasting { get; set; }

        public int? LicenceCount { get; set; }

        public int? LicenceCRMCount { get; set; }

        public bool LicenceFinancialStatements { get; set; }

        public int? LicenceRebatesCount { get; set; }

        public int? LicenceViewerCount { get; set; }

        public string Name { get; set; } = null!;

        public Guid? PartnerUUID { get; set; }

        public string Subdomain { get; set; } = null!;
    }

    public class DashboardUsage : Usage
    {
        public DashboardUsage()
        {
        }

        /// <summary>
        /// Sets only the moment and the IDs, so Count and ID stay 0. ContactID may be null here,
        /// unlike DatabaseUsage, whose constructor takes a non-null contact.
        /// </summary>
        public DashboardUsage(DateTime moment, int? contactID, int dashboardID)
        {
            ContactID   = contactID;
            Moment      = moment;
            DashboardID = dashboardID;
        }

        public int? ContactID { get; set; }

        public int DashboardID { get; set; }
    }

    public class DatabaseUsage : Usage
    {
        public DatabaseUsage()
        {
        }

        /// <summary>
        /// GeocodeCount, MapCount, Count and ID are not set here and start at 0.
        /// </summary>
        public DatabaseUsage(DateTime moment, int contactID, int databaseID)
        {
            ContactID  = contactID;
            DatabaseID = databaseID;
            Moment     = moment;
        }

        public int ContactID { get; set; }

        public int DatabaseID { get; set; }

        public int GeocodeCount { get; set; }

        public int MapCount { get; set; }
    }

    public class Usage
    {
        public int Count { get; set; }

        public int ID { get; set; }

        public DateTime Moment { get; set; }
    }

    public class User
    {
        [MaxLength(200, ErrorMessage = "MAX_LENGTH:{1}")]
        [RegularExpression(@"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-z]{2,}$", ErrorMessage = "INVALID_VALUE")]
        public string? Email { get; set; }

        public int ID { get; set; }

        public bool IsSSOAuthenticated { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? Language { get; set; }

        [MaxLength(200, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? Name { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? Phone { get; set; }

        public int? ProfileID { get; set; }

        [MaxLength(50, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? Timezone { get; set; }

        /// <summary>
        /// Username is the one required field on User.
        /// </summary>
        [Required(ErrorMessage = "REQUIRED_PROPERTY")]
        [MaxLength(200, ErrorMessage = "MAX_LENGTH:{1}")]
        public string? Username { get; set; }

        public DateTime? LastLogin { get; set; }
    }
}
