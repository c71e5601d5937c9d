/*
 * Holds database connection settings and builds a connection string from them on every read,
 * choosing the format by DatabaseType (Custom, MySQL, Oracle, SQL Server). The password and the
 * custom connection string are serialized only in encrypted form under a fixed salt. Their getters
 * decrypt lazily and cache the plain text until the encrypted value changes. The provider applies
 * parameter substitution to the built string, the server or the database name on request. A masked
 * copy hides the password for display, and ShouldSerialize methods keep the Oracle flags and
 * Username out of the XML when they do not apply.
 */
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.Xml.Serialization;
using Oracle.ManagedDataAccess.Client;
using Dorlavex.Sync.Client.ParametersProvider;
using Shared.Security;

namespace Dorlavex.Sync.Client
{
    public class DatabaseProperties
    {

        /// <summary>
        /// Regenerated on each read, so it reflects the current fields and may trigger decryption;
        /// it is null when the type is unknown or the result is blank.
        /// </summary>
        public string ConnectionString => GenerateConnectionString();

        [XmlIgnore]
        public string CustomConnectionString
        {
            get
            {
                // Compares against the encrypted text last decrypted; while both are still null,
                // the cached null is returned without decrypting.
                if (LastCachedEncryptedCustomString != EncryptedCustomConnectionString)
                {
                    CachedDecryptedCustomString = RijndaelManagedEncryption.DecryptRijndael(EncryptedCustomConnectionString, Salt);
                    LastCachedEncryptedCustomString = EncryptedCustomConnectionString;
                }
                return CachedDecryptedCustomString;
            }
            set
            {
                // Assigning null is ignored, which leaves the previous encrypted value in place.
                if (value == null) return;
                EncryptedCustomConnectionString = RijndaelManagedEncryption.EncryptRijndael(value, Salt);
            }
        }

        public string DatabaseName { get; set; }
        public string DatabaseType { get; set; }

        public string Driver { get; set; }

        public string EncryptedCustomConnectionString { get; set; }
        public string EncryptedPassword { get; set; }

        public bool IsOracle => DatabaseType == "Oracle";
        /// <summary>
        /// Inverse view of IsOracleTNS; both properties read and write the same flag.
        /// </summary>
        public bool IsOracleBasic
        {
            get { return !IsOracleTNS; }
            set { IsOracleTNS = !value; }
        }
        public bool IsOracleTNS { get; set; }
        /// <summary>
        /// A whitespace-only username counts as absent, which switches SQL Server to integrated
        /// security and leaves the MySQL credentials out.
        /// </summary>
        public bool IsUsingUsernameAndPassword => !string.IsNullOrWhiteSpace(Username);
        public string MaskedConnectionString => MaskPassword(ConnectionString);
        public string OracleTNS { get; set; }
        [XmlIgnore]
        public string Password
        {
            get
            {
                // Uses the same lazy cache as CustomConnectionString, keyed on the last decrypted
                // EncryptedPassword.
                if (LastCachedEncryptedPassword != EncryptedPassword)
                {
                    CachedDecryptedPassword = RijndaelManagedEncryption.DecryptRijndael(EncryptedPassword, Salt);
                    LastCachedEncryptedPassword = EncryptedPassword;
                }
                return CachedDecryptedPassword;
            }
            set { EncryptedPassword = RijndaelManagedEncryption.EncryptRijndael(value, Salt); }
        }
        public string Server { get; set; }
        public string SID { get; set; }
        public string Username { get; set; }

        private string CachedDecryptedCustomString { get; set; }
        private string CachedDecryptedPassword { get; set; }
        private string LastCachedEncryptedCustomString { get; set; }
        private string LastCachedEncryptedPassword { get; set; }

        /// <summary>
        /// Returns the first key found case-insensitively, checking password= before pwd=, or null
        /// when neither occurs or the string is null.
        /// </summary>
        public static string PasswordKey(string connectionString)
        {
            var options = new List<string> { "password=", "pwd=" };
            return options.FirstOrDefault(o => connectionString != null && connectionString.ToLower().Contains(o));
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var databaseProperties = obj as DatabaseProperties;
            // Compares the generated connection strings, so instances with different fields but
            // identical output count as equal.
            return (EncryptedPassword == databaseProperties.EncryptedPassword)
                && (ConnectionString == databaseProperties.ConnectionString)
                && Driver == databaseProperties.Driver;
        }

        /// <summary>
        /// For Custom the substituted string is reparsed by OdbcConnectionStringBuilder and
        /// rewritten in the builder's form; other types are returned as substituted.
        /// </summary>
        public string GetConnectionStringUsingParameters(IParametersProvider parametersProvider) => DatabaseType == "Custom"
            ? new System.Data.Odbc.OdbcConnectionStringBuilder(parametersProvider.ApplyParameters(ConnectionString, true)).ToString()
            : parametersProvider.ApplyParameters(ConnectionString, true);

        public string GetDatabaseNameUsingParameters(IParametersProvider parametersProvider) => parametersProvider.ApplyParameters(DatabaseName, true);

        public override int GetHashCode()
        {
            // Uses a subset of the fields compared in Equals, so equal instances always hash
            // alike.
            return (Driver, ConnectionString).GetHashCode();
        }

        public string GetServerUsingParameters(IParametersProvider parametersProvider) => parametersProvider.ApplyParameters(Server, true);

        /// <summary>
        /// XmlSerializer finds these by naming convention; the Oracle flags are written only for
        /// Oracle, and Username only when it is non-blank.
        /// </summary>
        public bool ShouldSerializeIsOracleBasic() => IsOracle;
        public bool ShouldSerializeIsOracleTNS() => IsOracle;
        public bool ShouldSerializePassword() => IsUsingUsernameAndPassword;
        public bool ShouldSerializeUsername() => IsUsingUsernameAndPassword;

        /// <summary>
        /// Finds the key case-insensitively, takes the text from there, strips the key to get the
        /// value and swaps the value for asterisks. Example: Server=x;Pwd=abc; gives key pwd=,
        /// snippet Pwd=abc;, value abc and result Server=x;Pwd=*******;.
        /// </summary>
        private static string MaskPassword(string unmaskedString)
        {
            var passwordValue = "";
            var keyForPassword = PasswordKey(unmaskedString);
            if (keyForPassword == null)
            {
                return unmaskedString;
            }

            var passwordSnippet = unmaskedString.Substring(unmaskedString.ToLower().IndexOf(keyForPassword));
            if (passwordSnippet.EndsWith(";"))
            {
                passwordValue = System.Text.RegularExpressions.Regex.Replace(passwordSnippet.Substring(0, passwordSnippet.IndexOf(";")), keyForPassword, "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            else
            {
                passwordValue = System.Text.RegularExpressions.Regex.Replace(passwordSnippet, keyForPassword, "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            // An empty value, as in Password=;, leaves the string unmasked.
            if (string.IsNullOrEmpty(passwordValue))
            {
                return unmaskedString;
            }
            // Both Replace calls act on every occurrence, not only the first.
            return unmaskedString.Replace(passwordSnippet, passwordSnippet.Replace(passwordValue, "*******"));
        }

        /// <summary>
        /// The encrypt and decrypt calls for both secret properties share this value, so stored
        /// values decrypt only with this same salt.
        /// </summary>
        private readonly string Salt = "SALT_PLACEHOLDER";

        private string GenerateConnectionString()
        {
            var connectionString = "";

            switch (DatabaseType)
            {
                // Custom returns the decrypted stored string unchanged.
                case "Custom":
                    connectionString = CustomConnectionString;
                    break;
                case "MySQL":
                    var odbcConnectionString = new OdbcConnectionStringBuilder();
                    odbcConnectionString.Driver = Driver;
                    odbcConnectionString["Server"] = Server;
                    odbcConnectionString["Database"] = DatabaseName;
                    if (IsUsingUsernameAndPassword)
                    {
                        odbcConnectionString["User"] = Username;
                        odbcConnectionString["Password"] = Password;
                    }
                    odbcConnectionString["Option"] = "3";
                    connectionString = $"{odbcConnectionString};";
                    break;
                case "Oracle":
                    // Oracle sets the credentials even without a username; TNS mode adds only the
                    // alias as the data source.
                    var builder = new OracleConnectionStringBuilder
                    {
                        UserID = Username,
                        Password = Password
                    };
                    if (IsOracleTNS)
                    {
                        builder.DataSource = OracleTNS;
                        connectionString = builder.ToString();
                    }
                    else
                    {
                        // Basic mode writes the descriptor text directly, with the port fixed at
                        // 1521 and SID supplied as SERVICE_NAME.
                        connectionString = $@"Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST={Server})(PORT=1521)))(CONNECT_DATA=(SERVER=DEDICATED)(SERVICE_NAME={SID}))); User Id={Username}; Password={Password};";
                    }
                    break;
                case "SQL Server":
                    var sqlConnectionString = new System.Data.SqlClient.SqlConnectionStringBuilder
                    {
                        DataSource = Server,
                        InitialCatalog = DatabaseName,
                        IntegratedSecurity = !IsUsingUsernameAndPassword
                    };
                    if (IsUsingUsernameAndPassword)
                    {
                        sqlConnectionString.UserID = Username;
                        sqlConnectionString.Password = Password;
                    }
                    connectionString = sqlConnectionString.ToString();
                    break;
            }

            // Empty or whitespace output, including the default for an unknown type, becomes null,
            // which MaskPassword returns unchanged.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                connectionString = null;
            }

            return connectionString;
        }
    }
}
