/*
 * Drives the installer page where the user picks the master, rebates, sync and CRM databases and
 * the SQL credentials the application will use. OnLoaded fills the combos from the shared
 * Configuration singleton and shows or hides fields by the window's CurrentMode: "Parallel" adds
 * new-name fields, and "NewOrInPlace" adds a password for the dorlavex user. Button_Next_Click
 * validates every field and writes the choices into config.NewWebConfigDetails. It then runs a
 * BackgroundWorker that loads details of each chosen database that already exists into one shared
 * result list. LoadAppDbsDetailsWorkComplete re-enables the form and moves on only if no loaded
 * database was reported invalid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using InstallerLib;
using static InstallerLib.SQLUtilities;
using TelsaTra.Controller;
using static TelsaTra.Controller.DorlavexMasterUtilities;
using static TelsaTra.Controller.DorlavexRebatesUtilities;
using static TelsaTra.Controller.DorlavexSyncUtilities;
using FirstFloor.ModernUI.Windows.Controls;
using Dorlavex.Branding;

namespace TelsaTra.Pages
{
    /// <summary>
    /// Interaction logic for DBApplicationPage.xaml
    /// </summary>
    public partial class DBApplicationPage : UserControl
    {
        #region Variables
        /// <summary>
        /// Shared singleton read by this page and written on a valid Next, so later pages see the
        /// chosen names, credentials and loaded master details.
        /// </summary>
        private readonly Configuration config = Configuration.Instance;
        /// <summary>
        /// Assigned in OnLoaded from the hosting window; handlers that use it assume the page has
        /// been loaded.
        /// </summary>
        private MainWindow window;

        #endregion Variables
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DBApplicationPage"/> class.
        /// </summary>
        public DBApplicationPage()
        {
            // The Loaded handler is attached before InitializeComponent, so it is in place before
            // the page can be shown.
            Loaded += new System.Windows.RoutedEventHandler(OnLoaded);
            InitializeComponent();
            Combo_CredentialType.SelectedIndex = 0;
            // A generated password is offered up front; Combo_DorlavexMaster_TextChanged clears it
            // or regenerates it as the master name changes.
            Text_DorlavexUserPassword.Text = GeneratePassword();
        }

        #endregion Constructors
        #region Methods

        /// <summary>
        /// Runs on the worker thread inside LoadDorlavexMasterDetailsWork, so the dialog and the
        /// shutdown are marshalled to the UI thread through the dispatcher.
        /// </summary>
        private static void CheckForVacuumDatabases(DorlavexMasterDetails dorlavexMasterDetails)
        {
            // Only when the loaded master details report this flag does the installer stop;
            // otherwise the method does nothing.
            if (dorlavexMasterDetails.HasVacuumDatabasesConfigured)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ModernDialog.ShowMessage("We have detected that you are using Vacuum. Please note that support for Vacuum ended in January 2021." + Environment.NewLine + Environment.NewLine + "The installer is unable to continue." + Environment.NewLine + Environment.NewLine + "Please contact your Brironix Data Analytics account manager for more information about moving to a supported product.", "Not Supported", MessageBoxButton.OK);
                    // Shutdown is called only after the user closes the OK dialog, because
                    // Dispatcher.Invoke blocks until the delegate has run.
                    Application.Current.Shutdown();
                });
            }
        }

        /// <summary>
        /// Builds an 8-character password from 2 uppercase letters, 2 digits, 1 symbol and then 3
        /// lowercase letters to reach 8, for example "QD47#kmp" before shuffling.
        /// </summary>
        private static string GeneratePassword()
        {
            // A cryptographic generator supplies every random pick and is disposed when the
            // password is built.
            using (var random = RandomNumberGenerator.Create())
            {
                var lowerChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToLower();
                var chars = new StringBuilder();
                for (var i = 0; i < 2; i++) chars.Append("ABCDEFGHIJKLMNOPQRSTUVWXYZ"[NextRandom(random, "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length)]);
                // NextRandom returns an int from 0 to 9, and StringBuilder.Append(int) adds it as
                // a single digit character.
                for (var i = 0; i < 2; i++) chars.Append(NextRandom(random, 10));
                for (var i = 0; i < 1; i++) chars.Append("~!@#$%^&*?-=+"[NextRandom(random, "~!@#$%^&*?-=+".Length)]);
                while (chars.Length < 8) chars.Append(lowerChars[NextRandom(random, "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length)]);
                // The shuffle sorts by a random bool per character; false keys come before true
                // ones, and the stable OrderBy keeps relative order within each group. For
                // example, keys false,true,false,... on "QD47#kmp" move Q and 4 to the front.
                return new string(chars.ToString().ToCharArray().OrderBy(s => (NextRandom(random, 2) % 2 == 0)).ToArray());
            }
        }

        /// <summary>
        /// Returns a value from 0 to maxValue - 1 by taking the remainder of a random 32-bit
        /// unsigned value. For example, 4000000000 % 26 = 22, which picks 'W' from the uppercase
        /// alphabet. A maxValue of 0 would throw DivideByZeroException.
        /// </summary>
        private static int NextRandom(RandomNumberGenerator random, int maxValue)
        {
            var bytes = new byte[4];
            random.GetBytes(bytes);
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxValue);
        }

        /// <summary>
        /// Worker step for the rebates database. It reads the connection from argument index 0 and
        /// the rebates name from index 2, and appends its details to the list that DoWork placed in
        /// e.Result.
        /// </summary>
        private static void LoadDorlavexRebatesDetailsWork(object sender, DoWorkEventArgs e)
        {
            var arguments = e.Argument as List<object>;
            var connectionDetails = (SQLConnectionDetails)arguments[0];
            var dorlavexRebatesName = (string)arguments[2];
            var dorlavexRebatesDetails = LoadDorlavexRebatesDetails(connectionDetails, dorlavexRebatesName);
            // e.Result must already hold the shared list created in DoWork; this method only adds
            // to it.
            var result = e.Result as List<DorlavexAppDbDetails>;
            result.Add(dorlavexRebatesDetails);
        }

        /// <summary>
        /// Worker step for the sync database. It uses argument index 0 for the connection and index
        /// 3 for the sync name, and appends to the same shared result list.
        /// </summary>
        private static void LoadDorlavexSyncDetailsWork(object sender, DoWorkEventArgs e)
        {
            var arguments = e.Argument as List<object>;
            var connectionDetails = (SQLConnectionDetails)arguments[0];
            var dorlavexSyncName = (string)arguments[3];
            var dorlavexSyncDetails = LoadDorlavexSyncDetails(connectionDetails, dorlavexSyncName);
            var result = e.Result as List<DorlavexAppDbDetails>;
            result.Add(dorlavexSyncDetails);
        }

        private void Button_Back_Click(object sender, RoutedEventArgs e)
        {
            window.NavigateToPreviousPage();
        }

        /// <summary>
        /// Validates the form, stores the choices in config, and then checks the existing databases
        /// in the background. Navigation happens only in LoadAppDbsDetailsWorkComplete.
        /// </summary>
        private void Button_Next_Click(object sender, RoutedEventArgs e)
        {
            // Each check below clears this flag instead of returning early, so every field's error
            // label is filled in one pass.
            var valid = true;

            var dorlavexMasterText = Combo_DorlavexMaster.Text;
            var dorlavexRebatesText = Combo_DorlavexRebates.Text;
            var dorlavexSyncText = Combo_DorlavexSync.Text;
            var crmDatabaseText = Combo_CRMDatabase.Text;
            // The credential type is decided by comparing the combo's text with the literal
            // "Integrated Security".
            var isUsingIntegratedSecurity = Combo_CredentialType.Text == "Integrated Security";

            var username = Combo_Username.Text;
            var paraCrmDatabase = Text_ParaCRMDatabase.Text;
            var paraDorlavexMaster = Text_ParaDorlavexMaster.Text;
            var paraDorlavexRebates = Text_ParaDorlavexRebates.Text;
            var paraDorlavexSync = Text_ParaDorlavexSync.Text;
            var password = Password_Password.Password;
            var dorlavexUserPassword = Text_DorlavexUserPassword.Text;

            #region Clear Error Messages

            // Labels are reset first so errors from an earlier attempt don't linger after the
            // field has been corrected.
            Label_DorlavexMaster_Error.Content = "";
            Label_ParaDorlavexMaster_Error.Content = "";
            Label_DorlavexRebates_Error.Content = "";
            Label_ParaDorlavexRebates_Error.Content = "";
            Label_DorlavexSync_Error.Content = "";
            Label_ParaDorlavexSync_Error.Content = "";
            Label_CRMDatabase_Error.Content = "";
            Label_ParaCRMDatabase_Error.Content = "";
            Label_Username_Error.Content = "";
            Label_Password_Error.Content = "";
            Label_DorlavexUserPassword_Error.Content = "";

            #endregion Clear Error Messages

            #region Validation

            if (string.IsNullOrWhiteSpace(dorlavexMasterText))
            {
                Label_DorlavexMaster_Error.Content = AppDatabaseType.Master.UserFacingName() + " is required.";
                valid = false;
            }
            else if (config.ExistingSystemDatabaseNames.Any(sdn => sdn.Equals(dorlavexMasterText?.Trim(), StringComparison.InvariantCultureIgnoreCase)))
            {
                Label_DorlavexMaster_Error.Content = "Cannot use a system database.";
                valid = false;
            }


            // Rebates and CRM have no required-field check, so an empty name passes here; only a
            // system-database name is rejected.
            if (config.ExistingSystemDatabaseNames.Any(sdn => sdn.Equals(dorlavexRebatesText?.Trim(), StringComparison.InvariantCultureIgnoreCase)))
            {
                Label_DorlavexRebates_Error.Content = "Cannot use a system database.";
                valid = false;
            }

            if (string.IsNullOrWhiteSpace(dorlavexSyncText))
            {
                Label_DorlavexSync_Error.Content = AppDatabaseType.Sync.UserFacingName() + " is required.";
                valid = false;
            }
            else if (config.ExistingSystemDatabaseNames.Any(sdn => sdn.Equals(dorlavexSyncText?.Trim(), StringComparison.InvariantCultureIgnoreCase)))
            {
                Label_DorlavexSync_Error.Content = "Cannot use a system database.";
                valid = false;
            }

            if (config.ExistingSystemDatabaseNames.Any(sdn => sdn.Equals(crmDatabaseText?.Trim(), StringComparison.InvariantCultureIgnoreCase)))
            {
                Label_CRMDatabase_Error.Content = "Cannot use a system database.";
                valid = false;
            }

            // In Parallel mode the left-hand combos name existing databases to copy from, and the
            // Para text boxes name new databases that must not exist yet.
            var doingNewInstallation = window.CurrentMode == "Parallel";
            if (doingNewInstallation)
            {
                if (string.IsNullOrWhiteSpace(paraDorlavexMaster))
                {
                    Label_ParaDorlavexMaster_Error.Content = AppDatabaseType.Master.UserFacingName() + " is required.";
                    valid = false;
                }
                else if (config.ExistingDatabaseNames.Contains(paraDorlavexMaster))
                {
                    Label_ParaDorlavexMaster_Error.Content = "Cannot use an existing database.";
                    valid = false;
                }

                if (config.ExistingDatabaseNames.Contains(paraDorlavexRebates))
                {
                    Label_ParaDorlavexRebates_Error.Content = "Cannot use an existing database.";
                    valid = false;
                }

                if (string.IsNullOrWhiteSpace(paraDorlavexSync))
                {
                    Label_ParaDorlavexSync_Error.Content = AppDatabaseType.Sync.UserFacingName() + " is required.";
                    valid = false;
                }
                else if (config.ExistingDatabaseNames.Contains(paraDorlavexSync))
                {
                    Label_ParaDorlavexSync_Error.Content = "Cannot use an existing database.";
                    valid = false;
                }

                // Each existing-database combo that isn't blank must name a database from the list
                // loaded earlier. This catches a database dropped or renamed since the list was
                // read.
                if (!string.IsNullOrWhiteSpace(dorlavexMasterText) && !config.ExistingDatabaseNames.Contains(dorlavexMasterText))
                {
                    Label_DorlavexMaster_Error.Content = "Database does not exist. Has it been deleted or renamed?";
                    valid = false;
                }

                if (!string.IsNullOrWhiteSpace(dorlavexRebatesText) && !config.ExistingDatabaseNames.Contains(dorlavexRebatesText))
                {
                    Label_DorlavexRebates_Error.Content = "Database does not exist. Has it been deleted or renamed?";
                    valid = false;
                }

                if (!string.IsNullOrWhiteSpace(dorlavexSyncText) && !config.ExistingDatabaseNames.Contains(dorlavexSyncText))
                {
                    Label_DorlavexSync_Error.Content = "Database does not exist. Has it been deleted or renamed?";
                    valid = false;
                }

                if (!string.IsNullOrWhiteSpace(crmDatabaseText) && !config.ExistingDatabaseNames.Contains(crmDatabaseText))
                {
                    Label_CRMDatabase_Error.Content = "Database does not exist. Has it been deleted or renamed?";
                    valid = false;
                }
            }

            // A new CRM name is required only when an existing CRM database was chosen; with no
            // CRM database the new name is ignored.
            if (doingNewInstallation && !string.IsNullOrWhiteSpace(crmDatabaseText))
            {
                if (string.IsNullOrWhiteSpace(paraCrmDatabase))
                {
                    Label_ParaCRMDatabase_Error.Content = AppDatabaseType.Crm.UserFacingName() + " database is required.";
                    valid = false;
                }
                else if (config.ExistingDatabaseNames.Contains(paraCrmDatabase))
                {
                    Label_ParaCRMDatabase_Error.Content = "Cannot use an existing database.";
                    valid = false;
                }
            }

            // Username and password are checked only when SQL credentials are in use; integrated
            // security needs neither.
            if (!isUsingIntegratedSecurity && string.IsNullOrWhiteSpace(username))
            {
                Label_Username_Error.Content = "Username is required when using Username/Password.";
                valid = false;
            }

            if (!isUsingIntegratedSecurity && string.IsNullOrWhiteSpace(password))
            {
                Label_Password_Error.Content = "Password is required when using Username/Password.";
                valid = false;
            }

            if (config.DBConnectionDetails.ServerName != "localhost" && !config.DBConnectionDetails.ServerName.StartsWith(@"localhost\"))
            {
                if (isUsingIntegratedSecurity)
                {
                    var result = ModernDialog.ShowMessage("You have chosen to connect to a remote SQL Server and your application is connecting through integrated security. These settings will not be validated. Would you like to continue?", "Warning", MessageBoxButton.YesNo);
                    // MessageBoxResult.No stringifies as "No", so choosing No blocks the page. The
                    // dialog appears even when other checks have already failed.
                    if (string.Equals(result.ToString(), "no", StringComparison.OrdinalIgnoreCase)) valid = false;
                }
            }

            // The dorlavex user password matters only when NewOrInPlace mode will create a new
            // master database, meaning the master name isn't in the existing list.
            if (window.CurrentMode == "NewOrInPlace" && !config.ExistingDatabaseNames.Contains(dorlavexMasterText))
            {
                if (string.IsNullOrWhiteSpace(dorlavexUserPassword))
                {
                    Label_DorlavexUserPassword_Error.Content = "Password for the 'dorlavex' user is required for new " + AppDatabaseType.Master.UserFacingName() + " databases.";
                    valid = false;
                }
                else if (dorlavexUserPassword.ToLower().Contains("dorlavex"))
                {
                    Label_DorlavexUserPassword_Error.Content = "Invalid password for the 'dorlavex' user.";
                    valid = false;
                }

            }

            #endregion Validation

            if (valid)
            {
                // In Parallel mode the new names are stored; otherwise the combo selections are.
                // The existing combo names are still passed to the worker below.
                config.NewWebConfigDetails.CRMDatabaseName = doingNewInstallation ? paraCrmDatabase : crmDatabaseText;
                config.NewWebConfigDetails.DorlavexMasterName = doingNewInstallation ? paraDorlavexMaster : dorlavexMasterText;
                config.NewWebConfigDetails.DorlavexRebatesName = doingNewInstallation ? paraDorlavexRebates : dorlavexRebatesText;
                config.NewWebConfigDetails.DorlavexSyncName = doingNewInstallation ? paraDorlavexSync : dorlavexSyncText;
                config.NewWebConfigDetails.DBIsUsingIntegratedSecurity = isUsingIntegratedSecurity;
                config.NewWebConfigDetails.DBUsername = username;
                config.NewWebConfigDetails.DBPassword = password;
                config.NewWebConfigDetails.DBCredentialsAreEncrypted = CheckBox_Encrypt.IsChecked == true;
                config.NewDorlavexUserPassword = dorlavexUserPassword;

                // The form is locked and the progress bar shown until
                // LoadAppDbsDetailsWorkComplete undoes both.
                Form.IsEnabled = Button_Back.IsEnabled = Button_Next.IsEnabled = false;
                ProgressBar.Visibility = Visibility.Visible;

                // Reset first, so if the master database doesn't exist config keeps an empty
                // details object rather than one from an earlier attempt.
                config.ExistingDorlavexMasterDetails = new DorlavexMasterDetails();

                // BackgroundWorker raises RunWorkerCompleted on the UI thread it was started from,
                // so the completion handler can touch controls directly.
                var worker = new BackgroundWorker();
                worker.DoWork += (s, ev) =>
                {
                    // One list is set as ev.Result before any step runs; each Load...Work method
                    // casts e.Result back and adds its entry, in master, rebates, sync order.
                    var results = new List<DorlavexAppDbDetails>();
                    ev.Result = results;

                    // Only databases that already exist are loaded and checked; names for new
                    // databases produce no entry, so they can't fail the later check.
                    if (config.ExistingDatabaseNames.Contains(dorlavexMasterText)) LoadDorlavexMasterDetailsWork(s, ev);
                    if (config.ExistingDatabaseNames.Contains(dorlavexRebatesText)) LoadDorlavexRebatesDetailsWork(s, ev);
                    if (config.ExistingDatabaseNames.Contains(dorlavexSyncText)) LoadDorlavexSyncDetailsWork(s, ev);
                };
                // An exception from any load step ends the remaining steps and reaches the
                // completion handler as e.Error.
                worker.RunWorkerCompleted += LoadAppDbsDetailsWorkComplete;

                // Index order matters: 0 is the connection, 1 master, 2 rebates and 3 sync, as
                // read by the three Load...Work methods.
                var arguments = new List<object> { config.DBConnectionDetails, dorlavexMasterText, dorlavexRebatesText, dorlavexSyncText };
                worker.RunWorkerAsync(arguments);
            }
        }

        /// <summary>
        /// Enables the username and password fields only for non-integrated credentials outside
        /// Parallel mode. In Parallel mode they stay disabled whatever type is picked.
        /// </summary>
        private void Combo_CredentialType_Changed(object sender, SelectionChangedEventArgs e)
        {
            var addedItems = e.AddedItems;
            // A selection change can arrive with nothing added, in which case the field state is
            // left as it is.
            if (addedItems.Count > 0)
            {
                var currentType = addedItems[0] as ComboBoxItem;
                var isIntegratedSecurity = "Integrated Security" == currentType.Content as string;

                var credentialsEnabled = !isIntegratedSecurity && window.CurrentMode != "Parallel";
                Label_Password.IsEnabled = Password_Password.IsEnabled = credentialsEnabled;

                Label_Username.IsEnabled = Combo_Username.IsEnabled = credentialsEnabled;
            }
        }

        /// <summary>
        /// Keeps the dorlavex user password in step with the master name. An existing database
        /// clears and disables it. A new name with a blank password gets a fresh one and re-enables
        /// it.
        /// </summary>
        private void Combo_DorlavexMaster_TextChanged(object sender, TextChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            // The name is trimmed here, unlike the untrimmed existence checks in
            // Button_Next_Click.
            var databaseName = comboBox.Text is null ? "" : comboBox.Text.Trim();

            if (config.ExistingDatabaseNames.Contains(databaseName))
            {
                Text_DorlavexUserPassword.Text = "";

                Label_DorlavexUserPassword.IsEnabled = Text_DorlavexUserPassword.IsEnabled = false;
            }
            else if (string.IsNullOrWhiteSpace(Text_DorlavexUserPassword.Text))
            {
                Text_DorlavexUserPassword.Text = GeneratePassword();
                Label_DorlavexUserPassword.IsEnabled = Text_DorlavexUserPassword.IsEnabled = true;
            }
        }

        /// <summary>
        /// Runs on the UI thread after the worker ends. The form is unlocked first, so the user can
        /// correct fields after an error or an invalid database.
        /// </summary>
        private void LoadAppDbsDetailsWorkComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            Form.IsEnabled = Button_Back.IsEnabled = Button_Next.IsEnabled = true;
            ProgressBar.Visibility = Visibility.Collapsed;

            // A failed load shows only the exception message and stays on the page; no
            // per-database checks are made.
            if (e.Error != null)
            {
                ModernDialog.ShowMessage(e.Error.Message, "Error", MessageBoxButton.OK);
                return;
            }

            // Populate details from result
            var dorlavexAppDbDetails = e.Result as List<DorlavexAppDbDetails>;
            // Each database that loaded but was reported invalid sets its own error label; one
            // invalid entry is enough to block navigation.
            var isValid = true;
            foreach (var dorlavexAppDbDetail in dorlavexAppDbDetails)
            {
                var type = dorlavexAppDbDetail.Type;
                switch (type)
                {
                    case AppDatabaseType.Master:
                        if (!dorlavexAppDbDetail.IsExistingDbValid)
                        {
                            isValid = false;
                            Label_DorlavexMaster_Error.Content = string.Format("Existing database is not a {0} database.", type.UserFacingName());
                        }
                        break;
                    case AppDatabaseType.Rebates:
                        if (!dorlavexAppDbDetail.IsExistingDbValid)
                        {
                            isValid = false;
                            Label_DorlavexRebates_Error.Content = string.Format("Existing database is not a {0} database.", type.UserFacingName());
                        }
                        break;

                    case AppDatabaseType.Sync:
                        if (!dorlavexAppDbDetail.IsExistingDbValid)
                        {
                            isValid = false;
                            Label_DorlavexSync_Error.Content = string.Format("Existing database is not a {0} database.", type.UserFacingName());
                        }
                        break;

                    default:
                        break;
                }
            }

            if (isValid)
            {
                window.NavigateToNextPage();
            }
        }

        /// <summary>
        /// Instance method, unlike the other two worker steps, because it also stores the loaded
        /// details in config. It runs on the worker thread.
        /// </summary>
        private void LoadDorlavexMasterDetailsWork(object sender, DoWorkEventArgs e)
        {
            var arguments = e.Argument as List<object>;
            var connectionDetails = (SQLConnectionDetails)arguments[0];
            var dorlavexMasterName = (string)arguments[1];
            var dorlavexMasterDetails = LoadDorlavexMasterDetails(connectionDetails, dorlavexMasterName);
            var result = e.Result as List<DorlavexAppDbDetails>;
            // May show the unsupported-configuration dialog and shut the application down before
            // the details are added.
            CheckForVacuumDatabases(dorlavexMasterDetails);
            result.Add(dorlavexMasterDetails);
            config.ExistingDorlavexMasterDetails = dorlavexMasterDetails;
        }

        /// <summary>
        /// Sets up the page each time it is loaded. Field states depend on window.CurrentMode, and
        /// Parallel mode turns the existing-database combos into read-only sources.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            window = Window.GetWindow(this) as MainWindow;
            // This page has to resolve the hosting MainWindow before any mode-dependent setup can
            // happen.
            window.RemoveFollowingLinks();
            var isParallelUpgrade = window.CurrentMode == "Parallel";

            Combo_DorlavexMaster.ItemsSource = config.ExistingDatabaseNames;
            Combo_DorlavexRebates.ItemsSource = config.ExistingDatabaseNames;
            Combo_DorlavexSync.ItemsSource = config.ExistingDatabaseNames;
            Combo_CRMDatabase.ItemsSource = config.ExistingDatabaseNames;
            Combo_Username.ItemsSource = config.ExistingSQLUsers;

            // One-shot flag: the names from the existing web config are copied in once and the
            // flag is cleared. Returning to the page keeps whatever the user typed.
            if (window.PopulateDatabaseNames)
            {
                Combo_DorlavexMaster.Text = config.ExistingWebConfigDetails.DorlavexMasterName;
                Combo_DorlavexRebates.Text = config.ExistingWebConfigDetails.DorlavexRebatesName;
                Combo_DorlavexSync.Text = config.ExistingWebConfigDetails.DorlavexSyncName;
                Combo_CRMDatabase.Text = config.ExistingWebConfigDetails.CRMDatabaseName;
                window.PopulateDatabaseNames = false;
            }

            Installers installers = new ConstantBrandProvider().GetBrand().Installers;
            // For example, a MasterDatabaseName of "Master" becomes "Existing Master Database" in
            // Parallel mode and "Master Database" otherwise.
            Label_DorlavexMaster.Content = databaseName(installers.MasterDatabaseName, isParallelUpgrade);
            Label_DorlavexRebates.Content = databaseName(installers.RebatesDatabaseName, isParallelUpgrade);
            Label_DorlavexSync.Content = databaseName(installers.SyncDatabaseName, isParallelUpgrade);
            Label_CRMDatabase.Content = databaseName(installers.CrmDatabaseName, isParallelUpgrade);

            Label_ParaDorlavexMaster.Content = "New " + installers.MasterDatabaseName + " Database";
            Label_ParaDorlavexRebates.Content = "New " + installers.RebatesDatabaseName + " Database";
            Label_ParaDorlavexSync.Content = "New " + installers.SyncDatabaseName + " Database";
            Label_ParaCRMDatabase.Content = "New " + installers.CrmDatabaseName + " Database";


            Label_DorlavexMaster.IsEnabled = Combo_DorlavexMaster.IsEnabled = Label_DorlavexRebates.IsEnabled = Combo_DorlavexRebates.IsEnabled = Label_DorlavexSync.IsEnabled = Combo_DorlavexSync.IsEnabled = Label_CRMDatabase.IsEnabled = Combo_CRMDatabase.IsEnabled = !isParallelUpgrade;

            // Without an existing CRM database there is nothing to copy, so the new CRM name field
            // is disabled in Parallel mode.
            if (isParallelUpgrade && string.IsNullOrWhiteSpace(config.ExistingWebConfigDetails.CRMDatabaseName))
                Label_ParaCRMDatabase.IsEnabled = Text_ParaCRMDatabase.IsEnabled = false;

            Label_ParaDorlavexMaster.Visibility = Text_ParaDorlavexMaster.Visibility = Label_ParaDorlavexMaster_Error.Visibility = Label_ParaDorlavexRebates.Visibility = Text_ParaDorlavexRebates.Visibility = Label_ParaDorlavexRebates_Error.Visibility = Label_ParaDorlavexSync.Visibility = Text_ParaDorlavexSync.Visibility = Label_ParaDorlavexSync_Error.Visibility = Label_ParaCRMDatabase.Visibility = Text_ParaCRMDatabase.Visibility = Label_ParaCRMDatabase_Error.Visibility = isParallelUpgrade ? Visibility.Visible : Visibility.Collapsed;

            Label_DorlavexUserPassword.Visibility = Text_DorlavexUserPassword.Visibility = Label_DorlavexUserPassword_Error.Visibility = window.CurrentMode == "NewOrInPlace" ? Visibility.Visible : Visibility.Collapsed;

            // The credential-type combo is editable only when this check passes and the mode isn't
            // Parallel.
            var isIntegratedSecurityAvailable = SQLUtilities.IsServerMixedLoginMode(config.DBConnectionDetails);
            Label_CredentialType.IsEnabled = Combo_CredentialType.IsEnabled = !isParallelUpgrade && isIntegratedSecurityAvailable;

            // When the check fails, index 0 is forced. Otherwise index 1 is chosen if the existing
            // web config doesn't use integrated security.
            if (!isIntegratedSecurityAvailable)
            {
                Combo_CredentialType.SelectedIndex = 0;
            }
            else if (!config.ExistingWebConfigDetails.DBIsUsingIntegratedSecurity)
            {
                Combo_CredentialType.SelectedIndex = 1;
                // Saved credentials fill only blank fields, so values the user entered before
                // leaving and returning are kept.
                if (string.IsNullOrWhiteSpace(Combo_Username.Text)) Combo_Username.Text = config.ExistingWebConfigDetails.DBUsername;
                if (string.IsNullOrWhiteSpace(Password_Password.Password)) Password_Password.Password = config.ExistingWebConfigDetails.DBPassword;
            }
            CheckBox_Encrypt.IsChecked = config.ExistingWebConfigDetails.DBCredentialsAreEncrypted;
        }

        /// <summary>
        /// Builds a label from the brand's database name, adding "Existing" in Parallel mode to
        /// tell it apart from the "New ..." labels.
        /// </summary>
        private static string databaseName(string databaseName, bool isParallelUpgrade)
        {
            return isParallelUpgrade ? "Existing " + databaseName + " Database" : databaseName + " Database";
        }

        #endregion Methods
    }
}
