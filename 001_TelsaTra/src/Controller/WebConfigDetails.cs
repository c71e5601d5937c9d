using System.Collections.Generic;

namespace TelsaTra.Controller
{
    /// <summary>
    /// What an application's web.config holds for the installer: the database connection, the
    /// application database names, and the entries carried over from an existing install.
    /// </summary>
    public class WebConfigDetails
    {
        /// <summary>
        /// Every connection string in the file, by name.
        /// </summary>
        public Dictionary<string, string> ConnectionStrings;
        public string CRMDatabaseName;
        public bool DBCredentialsAreEncrypted;
        public bool DBIsUsingIntegratedSecurity;
        public string DBPassword;
        public string DBServerName;
        public string DBUsername;
        public string DorlavexMasterName;
        public string DorlavexRebatesName;
        public string DorlavexSyncName;
        public string LDAPConnectionString;
        public string LDAPPassword;
        public string LDAPUsername;
        /// <summary>
        /// The machineKey element as XML text, kept so an upgrade keeps the same keys.
        /// </summary>
        public string MachineKeyEntry;
        /// <summary>
        /// The sessionState element as XML text.
        /// </summary>
        public string SessionStateEntry;

        /// <summary>
        /// True when the file names no LDAP connection, so users sign in with Dorlavex accounts.
        /// </summary>
        public bool IsUsingDorlavexAuthentication
        {
            get { return string.IsNullOrWhiteSpace(LDAPConnectionString); }
        }
    }
}
