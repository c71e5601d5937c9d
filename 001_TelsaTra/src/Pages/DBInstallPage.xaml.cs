/*
 * Collects SQL Server connection details for the database step and checks the server before
 * letting the wizard move on. Button_Next_Click checks the fields on the UI thread and writes the
 * values into the shared Configuration singleton. It then starts a BackgroundWorker. On the worker
 * thread, validateCredentialsWork checks the credentials and the server version, then loads
 * existing database names and SQL users. validateCredentialsWorkComplete runs back on the UI
 * thread: it re-enables the form and then navigates, asks the user to confirm a warning, or shows
 * the error inline.
 */
using FirstFloor.ModernUI.Windows.Controls;
using InstallerLib;
using static InstallerLib.Utilities;
using TelsaTra.Controller;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using static TelsaTra.Controller.Configuration;

namespace TelsaTra.Pages {
    /// <summary>
    /// Interaction logic for DBInstallPage.xaml
    /// </summary>
    public partial class DBInstallPage : UserControl {

        /// <summary>
        /// Set in OnLoaded from the hosting window, so it stays null until the page has loaded;
        /// every handler that uses it relies on Loaded having run first.
        /// </summary>
        private MainWindow window;
        /// <summary>
        /// Shared singleton, so values written here are visible to every other user of
        /// Configuration.Instance.
        /// </summary>
        private Configuration config = Configuration.Instance;

        public DBInstallPage() {
            Loaded += OnLoaded;
            InitializeComponent();
            // Selects the first credential option so the combo never starts empty;
            // Button_Next_Click reads the mode from the combo's displayed text.
            Combo_CredentialType.SelectedIndex = 0;
        }

        private void Button_Back_Click(object sender, RoutedEventArgs e) {
            window.NavigateToPreviousPage();
        }

        private void Button_Next_Click(object sender, RoutedEventArgs e) {
            bool success = true;

            string serverName = Text_ServerName.Text;
            // Any combo text other than exactly "Integrated Security" is treated as
            // username/password mode.
            bool isUsingIntegratedSecurity = Combo_CredentialType.Text == "Integrated Security";
            string username = Text_Username.Text;
            string password = Password_Password.Password;

            // Clears earlier messages so only the failures from this attempt are shown.
            Label_ServerName_Error.Content = "";
            Label_Username_Error.Content = "";
            Label_Password_Error.Content = "";

            if (string.IsNullOrWhiteSpace(serverName)) {
                Label_ServerName_Error.Content = "Server name is required.";
                success = false;
            }

            // Username and password are only required in username/password mode; with integrated
            // security blank values pass.
            if (!isUsingIntegratedSecurity && string.IsNullOrWhiteSpace(username)) {
                Label_Username_Error.Content = "Username is required when using Username/Password.";
                success = false;
            }
            if (!isUsingIntegratedSecurity && string.IsNullOrWhiteSpace(password)) {
                Label_Password_Error.Content = "Password is required when using Username/Password.";
                success = false;
            }

            // Configuration is updated before the server is contacted, so it holds these values
            // even if the background check later fails.
            if (success) {
                config.NewWebConfigDetails.DBServerName = serverName;
                config.NewWebConfigDetails.DBIsUsingIntegratedSecurity = isUsingIntegratedSecurity;
                config.NewWebConfigDetails.DBUsername = username;
                config.NewWebConfigDetails.DBPassword = password;

                config.DBConnectionDetails = new SQLUtilities.SQLConnectionDetails() {
                    ServerName = serverName,
                    IsUsingIntegratedSecurity = isUsingIntegratedSecurity,
                    Username = username,
                    Password = password
                };


                Text_SQLError.Text = "";
                // Disables all input while the check runs, which prevents a second click from
                // starting another worker; validateCredentialsWorkComplete re-enables these.
                Form.IsEnabled = Button_Back.IsEnabled = Button_Next.IsEnabled = false;
                ProgressBar.Visibility = Visibility.Visible;
                using (var validateCredentialsWorker = new BackgroundWorker()) {
                    validateCredentialsWorker.DoWork += new DoWorkEventHandler(validateCredentialsWork);
                    validateCredentialsWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(validateCredentialsWorkComplete);
                    // Packed positionally and unpacked by index 0 to 3 in validateCredentialsWork,
                    // so the order must match there. With integrated security, the current Windows
                    // account name is sent instead of the typed username.
                    List<object> arguments = new List<object>() {
                        serverName,
                        isUsingIntegratedSecurity,
                        isUsingIntegratedSecurity ? WindowsIdentity.GetCurrent().Name : username,
                        password
                    };
                    // Returns at once; the rest of the work and the page's next step happen in the
                    // worker's handlers.
                    validateCredentialsWorker.RunWorkerAsync(arguments);
                }
            }
        }

        private void Combo_CredentialType_Changed(object sender, SelectionChangedEventArgs e) {
            IList selectedItems = e.AddedItems;
            // AddedItems is empty when the selection is cleared, and in that case the username and
            // password controls keep their current state.
            if (selectedItems.Count > 0) {
                ComboBoxItem selectedItem = selectedItems[0] as ComboBoxItem;
                // Compares the selected item's Content string, so only an item whose content is
                // exactly "Integrated Security" disables the username and password fields.
                bool enableControls = "Integrated Security" != selectedItem.Content as string;
                Label_Username.IsEnabled = Text_Username.IsEnabled = enableControls;
                Label_Password.IsEnabled = Password_Password.IsEnabled = enableControls;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            window = Window.GetWindow(this) as MainWindow;
            window.RemoveFollowingLinks();
            // The heading depends only on whether the window is in "Restore" mode; every other
            // mode is shown as install.
            TextBlock_Heading.Text = window.CurrentMode == "Restore" ? "Database (Restore)" : "Database (Install)";
            // Autofill database server name based on context (restore, or repeat visit, etc.)
            if (string.IsNullOrWhiteSpace(Text_ServerName.Text)) {
                // Priority: the server name from the existing web config, then in restore mode the
                // backup record's server, otherwise a local default. The check above means a name
                // already typed on an earlier visit is kept.
                if (config.ExistingWebConfigDetails != null && !string.IsNullOrWhiteSpace(config.ExistingWebConfigDetails.DBServerName))
                    Text_ServerName.Text = config.ExistingWebConfigDetails.DBServerName;
                else if (window.CurrentMode == "Restore")
                    Text_ServerName.Text = config.BackupRecord.DBServer;
                else 
                    Text_ServerName.Text = "localhost";
            }
        }

        #region Helper Functions
        /// <summary>
        /// Builds a connection string with useMasterDatabase set to false and queries the server
        /// for its version text.
        /// </summary>
        private static string GetSqlServerVersionString(SQLUtilities.SQLConnectionDetails connectionDetails) {
            string connectionString = SQLUtilities.GetSqlConnectionString(connectionDetails, useMasterDatabase: false);

            try {
                return SQLUtilities.GetVersionStringFromDatabase(connectionString);
            } catch (FormatException e) {
                // All three helpers turn FormatException into ArgumentException, so
                // validateCredentialsWork can treat any unparseable version with a single catch.
                throw new ArgumentException("Provided connection details yielded a malformed version string", e);
            }
        }

        /// <summary>
        /// True when the version is below the minimum major version that SQLUtilities accepts.
        /// </summary>
        private static bool IsSqlServerVersionOutdated(string versionString) {
            try {
                // Returns true if the provided version is less than what's allowed
                return !SQLUtilities.IsMinimumMajorVersionOrAbove(versionString);
            } catch (FormatException e) {
                throw new ArgumentException("Provided connection details yielded a malformed version string", e);
            }
        }

        private static bool IsSqlServerVersionDeprecated(string versionString) {
            try {
                return SQLUtilities.IsDeprecatedMajorVersion(versionString);
            } catch (FormatException e) {
                throw new ArgumentException("Provided connection details yielded a malformed version string", e);
            }
        }

        #endregion

        #region BackgroundWorker
        /// <summary>
        /// Runs on a worker thread, so it must not touch page controls; it only reads the argument
        /// list and returns a Result through e.Result.
        /// </summary>
        private void validateCredentialsWork(object sender, DoWorkEventArgs e) {
            List<object> args = e.Argument as List<object>;
            string serverName = (string)args[0];
            bool isUsingIntegratedSecurity = (bool)args[1];
            string username = (string)args[2];
            string password = (string)args[3];

            // The version checks below only run when these credentials pass.
            Result result = Configuration.ValidateDatabaseInstallationCredentials(serverName, isUsingIntegratedSecurity, username, password);

            // Block attempt if the SQL Server version is outdated; warn if it is deprecated or can't be assessed
            if (result.Passed) {
                try {
                    var connectionDetails = new SQLUtilities.SQLConnectionDetails() {
                        ServerName = serverName,
                        IsUsingIntegratedSecurity = isUsingIntegratedSecurity,
                        Username = username,
                        Password = password
                    };
                    // Any ArgumentException thrown by these three calls jumps to the catch below.
                    // Other exceptions escape DoWork and arrive as e.Error in the completion
                    // handler.
                    string sqlVersion = GetSqlServerVersionString(connectionDetails);
                    bool isVersionOutdated = IsSqlServerVersionOutdated(sqlVersion);
                    bool isVersionDeprecated = IsSqlServerVersionDeprecated(sqlVersion);

                    // Outdated is checked first, so a version that is both outdated and deprecated
                    // fails rather than warns.
                    if (isVersionOutdated) { // Fail
                        result.Passed = false;
                        result.Message = $"SQL Server versions prior to {SQLUtilities.GetSQLServerReleaseNameFromVersion(Constants.VERSIONS.MINIMUM_SQL_SERVER_VERSION)} are no longer supported as of September 2022. The installer is unable to continue; please contact your administrator.";
                    } else if (isVersionDeprecated) { // Pass with warning
                        // Parses the version text again to name its release for the warning
                        // message.
                        string sqlServerReleaseNameOfVersion = SQLUtilities.GetSQLServerReleaseNameFromVersion(Version.Parse(sqlVersion));
                        result.Warning = true;
                        result.Message = $"Dorlavex will be ending support for {sqlServerReleaseNameOfVersion} from September 2022. Get ready for the change by upgrading SQL Server.";
                    }
                } catch (ArgumentException) { // Pass with warning: the version was unhandled by methods like IsSqlServerVersionOutdated
                    // An unrecognised version is allowed through as a warning, so the user can
                    // still continue after confirming.
                    result.Passed = true;
                    result.Warning = true;
                    result.Message = $"Unknown SQL Server version. Verify the selected server is running {SQLUtilities.GetSQLServerReleaseNameFromVersion(Constants.VERSIONS.MINIMUM_SQL_SERVER_VERSION)} or later before proceeding.";
                }
            }

            // Evaluated again because the version check may have set Passed to false. The existing
            // database names and SQL users are only loaded into the shared configuration for a
            // server that passed every check.
            if (result.Passed) {
                config.LoadExistingDatabaseNames(serverName, isUsingIntegratedSecurity, username, password);
                config.LoadExistingSQLUsers(serverName, isUsingIntegratedSecurity, username, password);
            }

            e.Result = result;
        }

        /// <summary>
        /// Runs on the UI thread. e.Error is set when validateCredentialsWork threw; then e.Result
        /// must not be read, so the error message is shown and the controls are re-enabled.
        /// </summary>
        private void validateCredentialsWorkComplete(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                ProgressBar.Visibility = Visibility.Hidden;
                Text_SQLError.Text = e.Error.Message;
                Form.IsEnabled = Button_Back.IsEnabled = Button_Next.IsEnabled = true;
                return;
            }
            Result result = e.Result as Result;
            ProgressBar.Visibility = Visibility.Hidden;
            // A passing result with a warning shows a Yes/No dialog and only navigates on Yes;
            // after No the page stays with the form re-enabled.
            if (result.Passed && result.Warning) {
                var dialogIcon = MessageBoxButton.YesNo;
                var dialogResult = ModernDialog.ShowMessage($"{result.Message} Would you like to continue?", "Warning", dialogIcon);
                // The dialog result is compared by its lower-cased name, so only the Yes result
                // matches "yes".
                if (dialogResult.ToString().ToLower() == "yes")
                    window.NavigateToNextPage();
            } else if (result.Passed) {
                window.NavigateToNextPage();
            } else {
                // A failed result keeps the user on the page and shows the reason beneath the
                // form.
                Text_SQLError.Text = result.Message;
            }
            // Reached on every non-error path, including after navigation, so the page is usable
            // again if the user comes back.
            Form.IsEnabled = Button_Back.IsEnabled = Button_Next.IsEnabled = true;
        }
        #endregion
    }
}
