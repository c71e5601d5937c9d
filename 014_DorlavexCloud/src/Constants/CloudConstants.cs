using Shared.Security;

namespace Dorlavex.Cloud.Constants
{
    /// <summary>
    /// Cloud log constants
    /// </summary>
    public class CloudConstants
    {
        /// <summary>
        /// Describes log type of a message relating to information persisted for historical purposes.
        /// </summary>
        public const string AUDIT = "AUDIT";

        /// <summary>
        /// Describes log type of a message relating to a backup of data.
        /// </summary>
        public const string BACKUP = "BACKUP";

        /// <summary>
        /// Describes log type of a message relating to an error.
        /// </summary>
        public const string ERROR = "ERROR";

        /// <summary>
        /// Describes log type of a message relating to a caught exception.
        /// </summary>
        public const string EXCEPTION = "EXCEPTION";

        /// <summary>
        /// Describes log type of a message relating to a licence request.
        /// </summary>
        public const string LICENCE = "LICENCE";

        /// <summary>
        /// Describes log type of a message relating to a rollback of data.
        /// </summary>
        public const string ROLLBACK = "ROLLBACK";

        /// <summary>
        /// Describes log type of a message relating to an upgrade.
        /// </summary>
        public const string UPGRADE = "UPGRADE";

        /// <summary>
        /// Describes a created action.
        /// </summary>
        public const string CREATED = "Created";

        /// <summary>
        /// Describes a deleted action.
        /// </summary>
        public const string DELETED = "Deleted";

        /// <summary>
        /// Describes a hard deleted action.
        /// </summary>
        public const string HARD_DELETED = "Hard Deleted";

        /// <summary>
        /// Describes a soft deleted action.
        /// </summary>
        public const string SOFT_DELETED = "Soft Deleted";

        /// <summary>
        /// Describes a restored action.
        /// </summary>
        public const string RESTORED = "Restored";

        /// <summary>
        /// Describes a locked action.
        /// </summary>
        public const string LOCKED = "Locked";

        /// <summary>
        /// Describes an unlocked action.
        /// </summary>
        public const string UNLOCKED = "Unlocked";

        /// <summary>
        /// Describes an updated action.
        /// </summary>
        public const string UPDATED = "Updated";

        /// <summary>
        /// Describes Group entity
        /// </summary>
        public const string GROUP = "GROUP";

        /// <summary>
        /// Describes Region entity
        /// </summary>
        public const string REGION = "REGION";

        /// <summary>
        /// Describes Log entity
        /// </summary>
        public const string LOG = "LOG";

        /// <summary>
        /// Describes Organisation entity
        /// </summary>
        public const string ORGANISATION = "ORGANISATION";

        /// <summary>
        /// Describes Password entity
        /// </summary>
        public const string PASSWORD = "PASSWORD";

        /// <summary>
        /// Length passed to the SQL password generator when a login is created for an organisation
        /// that has no SQL username yet.
        /// </summary>
        public const int GENERATED_SQL_PASSWORD_LENGTH = 32;

        /// <summary>
        /// Length for generated Dorlavex passwords. It is currently the same as the SQL length but
        /// is set separately.
        /// </summary>
        public const int GENERATED_DORLAVEX_PASSWORD_LENGTH = 32;

        /// <summary>
        /// Describes Profile entity
        /// </summary>
        public const string PROFILE = "PROFILE";

        /// <summary>
        /// Describes SqlServer entity
        /// </summary>
        public const string SERVER = "SERVER";

        /// <summary>
        /// Describes Setting entity
        /// </summary>
        public const string SETTING = "SETTING";

        /// <summary>
        /// Describes Solution entity
        /// </summary>
        public const string SOLUTION = "SOLUTION";

        /// <summary>
        /// Describes User entity
        /// </summary>
        public const string USER = "USER";

        /// <summary>
        /// Dorlavex admin user username
        /// </summary>
        public const string DORLAVEX_USERNAME = "dorlavex";

        /// <summary>
        /// Current Credential Scheme we use.
        /// </summary>
        public const CredentialScheme CURRENT_CREDENTIAL_SCHEME = CredentialScheme.BCryptHash;

        /// <summary>
        /// Suffix used with the subdomain and the organisation SQL prefix to name the master
        /// database when none is stored. Stored names are never regenerated, so changing a suffix
        /// only affects organisations whose name is still blank.
        /// </summary>
        public const string MASTER_SUFFIX = "Master";

        /// <summary>
        /// Suffix for the generated CRM database name. The same rules apply as for MASTER_SUFFIX.
        /// </summary>
        public const string CRM_SUFFIX = "CRM";

        /// <summary>
        /// Suffix for the generated sync database name. The same rules apply as for MASTER_SUFFIX.
        /// </summary>
        public const string SYNC_SUFFIX = "Sync";

        /// <summary>
        /// Suffix for the generated rebates database name. The same rules apply as for
        /// MASTER_SUFFIX.
        /// </summary>
        public const string REBATES_SUFFIX = "Rebates";

        public const string METRICS = "METRICS";
    }
}
