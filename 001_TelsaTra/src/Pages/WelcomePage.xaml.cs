/*
 * Runs the first wizard page, which shows welcome text on load and checks for administrator rights
 * before moving on. When the process is not elevated, Next offers to relaunch the same executable
 * with the "runas" verb. If that launch succeeds, the current application shuts down; the window
 * field, set in OnLoaded, is then used to navigate.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;
using TelsaTra.Controller;

namespace TelsaTra.Pages
{
    public partial class WelcomePage : UserControl
    {
        MainWindow window;

        #region "Events"
        public WelcomePage()
        {
            Loaded += OnLoaded;
            InitializeComponent();
        }

        private void Button_Next_Click(object sender, RoutedEventArgs e)
        {
            // Answering anything but Yes skips the relaunch and continues to the next page
            // unelevated.
            if (!global::InstallerLib.Utilities.IsAdmin())
            {
                MessageBoxButton btn = MessageBoxButton.YesNo;
                var result = ModernDialog.ShowMessage("This installer requires administrator permissions. Would you like to restart with these permissions?", "Restart Installer?", btn);
                if (result.ToString().ToLower() == "yes")
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo
                    {
                        UseShellExecute = true,
                        WorkingDirectory = Environment.CurrentDirectory,
                        FileName = Assembly.GetExecutingAssembly().Location,
                        Verb = "runas" // Run as administrator
                    };

                    // Process.Start throws when the elevated launch fails, for example when the
                    // elevation prompt is declined; the page then stays open and nothing
                    // navigates.
                    try
                    {
                        Process.Start(startInfo);
                    }
                    catch (Exception)
                    {
                        // User refused elevation, return to start directly
                        return;
                    }
                    Application.Current.Shutdown();
                }
            }

            // Reached directly when already running as administrator, or after the user declines
            // the relaunch.
            window.NavigateToNextPage();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            window = Window.GetWindow(this) as MainWindow;
            window.RemoveFollowingLinks();

            TextBlock_Welcome.Text = "Welcome to the EDA Install Wizard";
            // The {2} slot is filled from the library's minimum IIS version constant; the other
            // values are fixed strings.
            TextBlock_Description.Text = "This wizard will guide you through the installation of EDA 24.4.9.2.\n\nIt is recommended that you close all other applications before starting the installation procedure.\n\n" + string.Format("{0} {1} requires .NET Framework v4.6.2 or higher, IIS {2} or higher and certain IIS components. During installation, this wizard will check for these software components.", "EDA", "24.4.9.2", global::InstallerLib.Utilities.Constants.VERSIONS.MINIMUM_IIS_VERSION) + "\n\nClick Next to continue.";
        }
        #endregion "Events"
    }
}
