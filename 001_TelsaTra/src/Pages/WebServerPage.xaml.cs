/*
 * Drives the wizard page where the user picks or enters an IIS site, port, site physical path,
 * application path, application pool and install files location. The constructor fills the site
 * and pool lists from the shared Configuration singleton. Selection and text-change handlers look
 * up existing site and application details in that configuration. They then enable or disable
 * fields depending on whether the site and application are new, the application is the root, or a
 * parallel upgrade is running. Button_Next_Click validates every field, may ask up to three yes/no
 * confirmations, then copies the values into config.NewWebApplicationDetails and navigates. The
 * window field is set only in OnLoaded, so the navigation buttons rely on the page having loaded
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;
using TelsaTra.Controller;

namespace TelsaTra.Pages
{
    public partial class WebServerPage : UserControl
    {
        /// <summary>
        /// Stays null until OnLoaded resolves the hosting MainWindow; Back, Next and nothing else
        /// dereference it.
        /// </summary>
        private MainWindow window = null;

        #region "Events"
        public WebServerPage()
        {
            Loaded += OnLoaded;
            InitializeComponent();

            // C# runs field initializers before the constructor body, so config is already
            // Configuration.Instance here even though the field is declared further down.
            foreach (string siteName in config.GetSiteNames())
            {
                Sites.Add(siteName);
            }
            // Sorted with the default string comparer so the combo lists sites alphabetically; the
            // same list is later searched with case-sensitive Contains by IsNewSite and
            // IsNewApplication.
            Sites.Sort();
            Combo_Site.ItemsSource = Sites;

            // Setup application pool combobox
            foreach (string applicationPoolName in config.GetApplicationPoolNames())
            {
                ApplicationPools.Add(applicationPoolName);
            }
            ApplicationPools.Sort();
            Combo_ApplicationPool.ItemsSource = ApplicationPools;
        }

        /// <summary>
        /// Holds the application paths of the site last passed to UpdateUIWithSiteName, or an empty
        /// list for a new site; IsNewApplication checks against it, so it must be refreshed before
        /// a path is tested.
        /// </summary>
        private List<string> ApplicationPaths = new List<string>();
        private List<string> ApplicationPools = new List<string>();
        private Configuration config = Configuration.Instance;
        private List<string> Sites = new List<string>();

        private void Button_Back_Click(object sender, RoutedEventArgs e)
        {
            window.NavigateToPreviousPage();
        }

        /// <summary>
        /// Each check writes to its own error text and clears isValid without returning, so all
        /// field errors show together. The confirmation dialogs further down run only while isValid
        /// is still true.
        /// </summary>
        private void Button_Next_Click(object sender, RoutedEventArgs e)
        {
            bool isValid = true;
            // In a parallel upgrade an existing application path is rejected, and the web.config
            // is read from the existing application's folder instead of the new one.
            bool isParallelUpgrade = config.NewWebApplicationDetails.IsParallelUpgrade;
            // Get details from controls
            string siteName = Combo_Site.Text;
            string portNumber = Text_PortNumber.Text;
            string sitePhysicalPath = Text_SitePhysicalPath.Text;
            string applicationPath = Combo_ApplicationPath.Text;
            string applicationPoolText = Combo_ApplicationPool.Text;
            string filesLocation = Text_FilesLocation.Text;

            #region "Validation"
            // Clear error text
            Text_Site_Error.Text = "";
            Text_PortNumber_Error.Text = "";
            Text_SitePhysicalPath_Error.Text = "";
            Text_ApplicationPath_Error.Text = "";
            Text_ApplicationPool_Error.Text = "";
            Text_FilesLocation_Error.Text = "";

            // Site Section

            // If siteName is empty, display error message and invalid
            if (string.IsNullOrWhiteSpace(siteName))
            {
                Text_Site_Error.Text = "Site is required.";
                isValid = false;
            }
            else if (siteName.IndexOfAny("\\/?;:@&=+$,|\"<>".ToCharArray()) != -1)
            {
                Text_Site_Error.Text = @"The following characters are invalid: \ / ? ; : @ & = + $ , | "" < >";
                isValid = false;
            }

            // If portNumber is empty, display error message and invalid
            if (string.IsNullOrWhiteSpace(portNumber))
            {
                // When this fires, the number check below also fails on the same text; both write
                // to Text_PortNumber_Error, so the later message is the one shown.
                Text_PortNumber_Error.Text = "Port number is required.";
                isValid = false;
            }

            // If portNumber is not an integer, display error message and invalid
            try { Convert.ToInt32(portNumber); }
            catch { Text_PortNumber_Error.Text = "Port number must be a number."; isValid = false; }

            // If sitePhysicalPath is empty, display error message and invalid
            if (string.IsNullOrWhiteSpace(sitePhysicalPath))
            {
                Text_SitePhysicalPath_Error.Text = "Site physical path is required.";
                isValid = false;
            }
            else { try { DirectoryInfo sitePhysicalPathInfo = new DirectoryInfo(sitePhysicalPath); } catch { Text_SitePhysicalPath_Error.Text = "Site physical path is invalid."; isValid = false; } }

            // Application Section
            if (!applicationPath.StartsWith("/"))
            {
                // The application path checks form one else-if chain, so only the first failing
                // rule is reported; "/" and "/app" pass this one, "app" fails.
                Text_ApplicationPath_Error.Text = "Application path must start with a forward slash (/).";
                isValid = false;
            }
            else if (applicationPath.IndexOfAny(@"\?;:@&=+$,|""<>*".ToCharArray()) != -1)
            {
                Text_ApplicationPath_Error.Text = @"The following characters are invalid: \ ? ; : @ & = + $ , | "" < > *";
                isValid = false;
            }
            // *Bug Fix* - Checks if only one forward slash - if there are two or more forward slashes in the path then it is trying to create a sub-sub application, which will cause error if image preview run is done normaly
            else if (applicationPath.LastIndexOf("/") != 0)
            {
                // LastIndexOf returns 0 only when the sole slash is the leading one: "/" and
                // "/app" give 0 and pass, "/app/sub" gives 4 and is rejected.
                Text_ApplicationPath_Error.Text = "Application path can only have a forward slash (/) at the beginning.";
                isValid = false;
            }
            else if (isValid && !IsRootApplication(applicationPath) && DirectoryContainsDorlavexInstallation(sitePhysicalPath))
            {
                // Runs only when every earlier check passed and the path is not root. It reads the
                // site physical path's web.config via DirectoryContainsDorlavexInstallation, and
                // the error is shown under the site field, not the application field.
                Text_Site_Error.Text = "Cannot add application to site with existing EDA install in physical path.";
                isValid = false;
            }

            // Pool checks are one chain; the first failing rule wins, so the character check is
            // reached only after the runtime check has passed.
            if (string.IsNullOrWhiteSpace(applicationPoolText))
            {
                Text_ApplicationPool_Error.Text = "Application pool is required.";
                isValid = false;
            }
            else if  (!ApplicationPools.Contains(applicationPoolText) && 
                        ApplicationPools.Any(ap => ap.ToLower() == applicationPoolText.ToLower()))
            {
                // Reached only when the typed name has no exact match but matches an existing pool
                // ignoring case; for example, typing "default" when "Default" exists names
                // "Default" in the message.
                Text_ApplicationPool_Error.Text = "Application pools are not case sensitive. Existing application pool: \"" + ApplicationPools.First(s => s.ToLower() == applicationPoolText.ToLower()) + "\"";
                isValid = false;
            }
            else if (!config.IsNewOrNET40OrHigherApplicationPool(applicationPoolText))
            {
                // Which pool names pass is decided by
                // Configuration.IsNewOrNET40OrHigherApplicationPool.
                Text_ApplicationPool_Error.Text = "Application pool is not using .NET managed runtime of 4.0 or higher.";
                isValid = false;
            }
            else if (applicationPoolText.IndexOfAny(@"/""|<>:*?][+=;,@&".ToCharArray()) != -1)
            {
                Text_ApplicationPool_Error.Text = @"The following characters are invalid: / "" | < > : * ? ] [ + = ; , @ &";
                isValid = false;
            }

            if (isParallelUpgrade)
            {
                // Contains is case-sensitive, so an existing "/App" does not block a typed "/app"
                // here.
                List<string> paths = config.GetApplicationPaths(siteName);
                if (paths.Contains(applicationPath))
                {
                    Text_ApplicationPath_Error.Text = "Cannot use existing application path when doing a parallel upgrade.";
                    isValid = false;
                } 
            }

            // Installation Files Section
            bool isValidDirectory = true;
            // Computed before the empty check; an empty or whitespace value also fails
            // construction, but the else-if chain below reports "required" first for that case.
            try { DirectoryInfo directoryInfo = new DirectoryInfo(filesLocation); } catch { isValidDirectory = false; }

            if (string.IsNullOrWhiteSpace(filesLocation))
            {
                Text_FilesLocation_Error.Text = "Files location is required.";
                isValid = false;
            }
            else if (!isValidDirectory)
            {
                Text_FilesLocation_Error.Text = "Files location is invalid.";
                isValid = false;
            }
            else if (AppDomain.CurrentDomain.BaseDirectory.ToLower().Contains((Path.GetFullPath(filesLocation).TrimEnd('\\') + @"\").ToLower()))
            {
                // Both sides are lower-cased, and the files location is made absolute with exactly
                // one trailing backslash. With files "C:\Inst" and the installer in
                // "C:\Inst\bin\", "c:\inst\" is contained and the value is rejected. The added
                // backslash stops "C:\In" from matching "C:\Inst\".
                Text_FilesLocation_Error.Text = "Files location can not contain this installer.";
                isValid = false;
            }
            else if (applicationPath.Trim() != "/" && !string.IsNullOrWhiteSpace(sitePhysicalPath) && (Path.GetFullPath(sitePhysicalPath).TrimEnd('\\') + @"\").ToLower() == (Path.GetFullPath(filesLocation).TrimEnd('\\') + @"\").ToLower())
            {
                // Only for non-root applications, using the same normalisation on both paths, so
                // "C:\Site" and "c:\site\" count as the same folder.
                Text_FilesLocation_Error.Text = "Files location should not be the same as the site's physical path.";
                isValid = false;
            }

            if (isValid && !Configuration.IsDirectoryEmpty(filesLocation) && applicationPath == "/")
            {
                MessageBoxButton btn = MessageBoxButton.YesNo;
                // The ModernDialog result is compared by its lower-cased name, so only an explicit
                // No answer blocks the settings.
                if (ModernDialog.ShowMessage("You have selected the root of the IIS web site. This installer will remove all contents of the site's file directory. Do you want to continue with these settings?", "Warning!", btn).ToString().ToLower() == "no")
                {
                    isValid = false;
                }
            }

            // The web.config is loaded and stored in config.ExistingWebConfigDetails on every
            // click, including when validation has already failed.
            string existingConfigFilesLocation = isParallelUpgrade ? config.ExistingWebApplicationDetails.FilesLocation : filesLocation;
            WebConfigDetails webConfigDetails = config.ExistingWebConfigDetails = WebConfigUtilities.LoadWebConfigDetails(existingConfigFilesLocation);
            // Only a config that loads with connection strings but no "DorlavexMaster" entry
            // triggers this. A null result or null connection strings skip the warning.
            if (isValid && !Configuration.IsDirectoryEmpty(filesLocation) && webConfigDetails != null && webConfigDetails.ConnectionStrings != null && !webConfigDetails.ConnectionStrings.ContainsKey("DorlavexMaster"))
            {
                MessageBoxButton btn = MessageBoxButton.YesNo;
                if (ModernDialog.ShowMessage("The files in the selected files location are not recognised as an installation of EDA. This installer will remove all contents of this directory. Do you want to continue with these settings?", "Warning!", btn).ToString().ToLower() == "no")
                {
                    isValid = false;
                }
            }

            // Dialogs appear one after another; once any of them is answered No, isValid is false
            // and the remaining prompts are skipped.
            if (isValid && isParallelUpgrade && !Configuration.IsDirectoryEmpty(filesLocation))
            {
                MessageBoxButton btn = MessageBoxButton.YesNo;
                if (ModernDialog.ShowMessage("The selected files location already contains files. This installer will remove all contents of this directory. Do you want to continue with these settings?", "Warning!", btn).ToString().ToLower() == "no")
                {
                    isValid = false;
                }
            }

            #endregion "Validation"

            // Nothing is written to config unless every check and every shown confirmation passed,
            // so a failed attempt leaves NewWebApplicationDetails unchanged.
            if (isValid)
            {
                // Set details
                config.NewWebApplicationDetails.ApplicationPath = applicationPath;
                config.NewWebApplicationDetails.ApplicationPool = applicationPoolText;
                config.NewWebApplicationDetails.FilesLocation = filesLocation;
                config.NewWebApplicationDetails.PortNumber = portNumber;
                config.NewWebApplicationDetails.SitePhysicalPath = sitePhysicalPath;
                config.NewWebApplicationDetails.SiteName = siteName;

                // Reload the .config files if they are in there
                config.NewWebConfigDetails.MachineKeyEntry = config.ExistingWebConfigDetails.MachineKeyEntry;
                config.NewWebConfigDetails.SessionStateEntry = config.ExistingWebConfigDetails.SessionStateEntry;

                // Finally, walk to next page
                window.PopulateDatabaseNames = true;
                window.NavigateToNextPage();
            }
        }

        /// <summary>
        /// The WinForms folder dialog starts at the current text; cancelling leaves the text box
        /// unchanged.
        /// </summary>
        private void Button_SelectFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.SelectedPath = Text_FilesLocation.Text;
            System.Windows.Forms.DialogResult result = folderDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                Text_FilesLocation.Text = folderDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Changing the physical path text raises Text_SitePhysicalPath_Changed, which copies it
        /// into the files location while the application path is root.
        /// </summary>
        private void Button_SelectSitePhysicalPath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.SelectedPath = Text_SitePhysicalPath.Text;
            System.Windows.Forms.DialogResult result = folderDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                Text_SitePhysicalPath.Text = folderDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Acts only in a parallel upgrade; with no selected item the root path "/" is assumed.
        /// </summary>
        private void Combo_ApplicationPath_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!config.NewWebApplicationDetails.IsParallelUpgrade) 
            {
                return;
            }

            ComboBox ComboBox = sender as ComboBox;
            string applicationPath = (ComboBox.SelectedItem == null ? "/" : ComboBox.SelectedItem.ToString());

            UpdateUIWithSiteNameAndApplicationPath(Combo_Site.Text, applicationPath);
        }

        /// <summary>
        /// Unlike the selection handler, this runs in every mode and uses the trimmed text.
        /// </summary>
        private void Combo_ApplicationPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            ComboBox ComboBox = sender as ComboBox;
            string applicationPath = ComboBox.Text.Trim();

            UpdateUIWithSiteNameAndApplicationPath(Combo_Site.Text, applicationPath);
        }

        /// <summary>
        /// Acts only in a parallel upgrade and ignores a cleared selection.
        /// </summary>
        private void Combo_Site_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!config.NewWebApplicationDetails.IsParallelUpgrade)
            {
                return;
            }

            ComboBox ComboBox = sender as ComboBox;
            if (ComboBox.SelectedItem == null)
            {
                return;
            }
            string siteName = ComboBox.SelectedItem.ToString();

            UpdateUIWithSiteName(siteName);
        }

        /// <summary>
        /// Runs on every edit in any mode, so each keystroke re-evaluates whether the typed name is
        /// a new site.
        /// </summary>
        private void Combo_Site_TextChanged(object sender, TextChangedEventArgs e)
        {
            ComboBox ComboBox = sender as ComboBox;
            string siteName = ComboBox.Text.Trim();

            UpdateUIWithSiteName(siteName);
        }
        #endregion "Events"

        #region "Functions"
        /// <summary>
        /// An empty folder returns false without reading any config. Otherwise the result is true
        /// only when a web.config loads with connection strings that include the "DorlavexMaster"
        /// key.
        /// </summary>
        private bool DirectoryContainsDorlavexInstallation(string path)
        {
            if (Configuration.IsDirectoryEmpty(path))
                return false;

            WebConfigDetails webConfigDetails = WebConfigUtilities.LoadWebConfigDetails(path);
            return webConfigDetails != null && webConfigDetails.ConnectionStrings != null && webConfigDetails.ConnectionStrings.ContainsKey("DorlavexMaster");
        }

        /// <summary>
        /// A path counts as new when the site is unknown, or when its trimmed path is missing from
        /// ApplicationPaths. For an unknown site "Foo", any path gives true.
        /// </summary>
        private bool IsNewApplication(string siteName, string applicationPath)
        {
            return !Sites.Contains(siteName) || !ApplicationPaths.Contains(applicationPath.Trim());
        }

        private bool IsNewSite(string siteName)
        {
            return !Sites.Contains(siteName.Trim());
        }

        private bool IsRootApplication(string applicationPath)
        {
            return applicationPath.Trim() == "/";
        }

        /// <summary>
        /// Runs on every load, so returning to this page clears error texts left from an earlier
        /// Next attempt.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            window = Window.GetWindow(this) as MainWindow;
            window.RemoveFollowingLinks();

            // Clear error text
            Text_Site_Error.Text = "";
            Text_PortNumber_Error.Text = "";
            Text_SitePhysicalPath_Error.Text = "";
            Text_ApplicationPath_Error.Text = "";
            Text_ApplicationPool_Error.Text = "";
            Text_FilesLocation_Error.Text = "";
        }

        private void Text_SitePhysicalPath_Changed(object sender, TextChangedEventArgs e)
        {
            // Keeps the files location equal to the site physical path while the root application
            // is selected.
            if (IsRootApplication(Combo_ApplicationPath.Text.Trim()))
            {
                TextBox textBox = sender as TextBox;
                Text_FilesLocation.Text = textBox.Text.Trim();
            }
        }

        private void UpdateUIWithIsNewApplicationAndIsRootApplication(bool isNewApplication, bool isRootApplication)
        {
            // Pool choice is editable only for new applications.
            Label_ApplicationPool.IsEnabled = Combo_ApplicationPool.IsEnabled = isNewApplication;
            if (isRootApplication)
            {
                Text_FilesLocation.Text = Text_SitePhysicalPath.Text;
            }
            // For example, new and root gives false outside a parallel upgrade, new and non-root
            // gives true, and existing gives false; a parallel upgrade always gives true.
            Label_FilesLocation.IsEnabled = Text_FilesLocation.IsEnabled = Stack_FilesLocation.IsEnabled =
                (isNewApplication && !isRootApplication) || 
                config.NewWebApplicationDetails.IsParallelUpgrade;
        }

        private void UpdateUIWithSiteName(string siteName)
        {
            // Existing sites have their port and physical path filled from configuration and
            // locked; new sites leave them editable.
            bool isNewSite = IsNewSite(siteName);

            Label_PortNumber.IsEnabled = Text_PortNumber.IsEnabled = isNewSite;
            Label_SitePhysicalPath.IsEnabled = Text_SitePhysicalPath.IsEnabled = Stack_SitePhysicalPath.IsEnabled = isNewSite;

            if (isNewSite)
            {
                // A new site has no known paths, so the list is emptied and the path reset to
                // root.
                ApplicationPaths = new List<string>();
                Combo_ApplicationPath.ItemsSource = ApplicationPaths;

                Combo_ApplicationPath.Text = "/";
            }
            else
            {
                // Site-level values are taken from the site's root application "/".
                Configuration.WebApplicationDetails webApplicationDetails = config.GetApplicationDetails(siteName, "/");

                config.ExistingWebApplicationDetails.SiteName = siteName;
                Text_PortNumber.Text = config.ExistingWebApplicationDetails.PortNumber = webApplicationDetails.PortNumber;
                Text_SitePhysicalPath.Text = config.ExistingWebApplicationDetails.SitePhysicalPath = webApplicationDetails.SitePhysicalPath;

                var applicationPaths = config.GetApplicationPaths(siteName);
                applicationPaths.Sort();
                ApplicationPaths = applicationPaths;
                Combo_ApplicationPath.ItemsSource = ApplicationPaths;
                Combo_ApplicationPath.Text = "/";
            }

            // Always finishes by evaluating the root path for the chosen site.
            UpdateUIWithSiteNameAndApplicationPath(siteName, "/");
        }

        private void UpdateUIWithSiteNameAndApplicationPath(string siteName, string applicationPath)
        {
            // Stored in config so later pages see whether an application will be created or
            // reused.
            bool isNewApplication = IsNewApplication(siteName, applicationPath);
            config.NewWebApplicationDetails.IsNewApplication = isNewApplication;

            if (isNewApplication)
            {
                // New applications get a fixed default pool name in the text, which the user can
                // still change while the pool combo is enabled.
                Combo_ApplicationPool.Text = "EDA";
            }
            else
            {
                // Existing applications supply their pool and files location, shown in the UI and
                // copied into ExistingWebApplicationDetails.
                Configuration.WebApplicationDetails webApplicationDetails = config.GetApplicationDetails(siteName, applicationPath);

                config.ExistingWebApplicationDetails.IsNewApplication = false;
                config.ExistingWebApplicationDetails.ApplicationPath = applicationPath;
                Combo_ApplicationPool.Text = config.ExistingWebApplicationDetails.ApplicationPool = webApplicationDetails.ApplicationPool;
                Text_FilesLocation.Text = webApplicationDetails.FilesLocation;

                // only change ExistingWebApplicationDetails.FilesLocation if it's NOT parallel upgrade, become we will want to keep the path for upgrading
                if (!config.NewWebApplicationDetails.IsParallelUpgrade)
                {
                    config.ExistingWebApplicationDetails.FilesLocation = webApplicationDetails.FilesLocation;   
                }
            }

            // Called last so that field enabling reflects the values just set.
            UpdateUIWithIsNewApplicationAndIsRootApplication(isNewApplication, IsRootApplication(applicationPath));
        }
        #endregion "Functions"
    }
}
