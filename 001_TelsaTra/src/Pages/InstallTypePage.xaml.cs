/*
 * Lets the user choose how to install: new or in-place, a parallel upgrade beside an existing
 * application, or a restore from a backup. The chosen details are written into the shared
 * Configuration singleton before the page moves on. The constructor fills the site combo and the
 * backup combo from Configuration. Picking a site loads its sorted application paths, and picking
 * a backup entry loads its dates with the newest first. The radio handlers enable only the grid
 * for the chosen mode. Next checks that mode's fields and navigates only when all of them pass.
 */
using TelsaTra.Controller;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TelsaTra.Pages
{
	/// <summary>
	/// Interaction logic for InstallTypePage.xaml
	/// </summary>
	public partial class InstallTypePage : UserControl
	{
		/// <summary>
		/// Replaced with a freshly sorted list each time a site is selected.
		/// </summary>
		private List<string> ApplicationPaths = new List<string>();
		private Configuration config = Configuration.Instance;
		/// <summary>
		/// Keyed by the site-and-application-path label shown in Combo_SiteAndApplicationPath,
		/// holding that entry's backup times. It is read once here and used later to look up dates.
		/// </summary>
		private Dictionary<string, List<DateTime>> backupRecords;
		/// <summary>
		/// Null until OnLoaded runs, so every button handler relies on the page having been loaded
		/// first.
		/// </summary>
		private MainWindow window;
		List<string> Sites = new List<string>();

		public InstallTypePage()
		{
			Loaded += OnLoaded;

			InitializeComponent();

			foreach (var site in config.GetSiteNames())
			{
				Sites.Add(site);
			}



			Sites.Sort();

			Combo_Site.ItemsSource = Sites;

			// The dictionary keys become the combo items, so the selected value can index
			// backupRecords directly in the selection handler.
			backupRecords = Configuration.GetBackupRecords();
			var sitesWithBackups = new List<string>(backupRecords.Keys);
			sitesWithBackups.Sort();

			Combo_SiteAndApplicationPath.ItemsSource = sitesWithBackups;
		}

		private void Button_Back_Click(object sender, RoutedEventArgs e)
		{
			window.NavigateToPreviousPage();
		}

		private void Button_Next_Click(object sender, RoutedEventArgs e)
		{
			var canContinue = true;

			var siteSelected = Combo_Site.Text;
			var applicationPathSelected = Combo_ApplicationPath.Text;
			var backupSiteAndApplicationPath = Combo_SiteAndApplicationPath.Text;
			var backupDateSelected = Combo_BackupDate.Text;


			// Errors from an earlier attempt are cleared first, so a field that is now valid no
			// longer shows a stale message.
			Text_Site_Error.Text = Text_ApplicationPath_Error.Text = "";
			Text_SiteAndApplicationPath_Error.Text = Text_BackupDate_Error.Text = "";

			if (Radio_Type_NewOrUpgrade.IsChecked.Value)
			{
				window.CurrentMode = "NewOrInPlace";
				// Only the parallel flag is reset in this mode; IsNewApplication is left as it
				// was.
				config.NewWebApplicationDetails.IsParallelUpgrade = false;
			}
			else if (Radio_Type_Parallel.IsChecked.Value)
			{
				window.CurrentMode = "Parallel";

				// Both fields are checked before anything else happens, so both error messages can
				// appear together.
				if (string.IsNullOrWhiteSpace(siteSelected))
				{
					Text_Site_Error.Text = "Site is required when doing parallel upgrade.";
					canContinue = false;
				}

				if (string.IsNullOrWhiteSpace(applicationPathSelected))
				{
					Text_ApplicationPath_Error.Text = "Application path is required when doing parallel upgrade.";
					canContinue = false;
				}


				if (canContinue)
				{
					// The existing application's details must be set before the next line, which
					// reads its FilesLocation to load the web config.
					config.NewWebApplicationDetails.IsParallelUpgrade = config.NewWebApplicationDetails.IsNewApplication = true;
					config.ExistingWebApplicationDetails = config.GetApplicationDetails(siteSelected, applicationPathSelected);
					config.ExistingWebConfigDetails = WebConfigUtilities.LoadWebConfigDetails(config.ExistingWebApplicationDetails.FilesLocation);
				}
			}
			else
			{
				// Reached when neither of the first two radios is checked.
				window.CurrentMode = "Restore";

				if (string.IsNullOrWhiteSpace(backupSiteAndApplicationPath))
				{
					Text_SiteAndApplicationPath_Error.Text = "Site and application path are required when doing a backup restore.";
					canContinue = false;
				}

				if (string.IsNullOrWhiteSpace(backupDateSelected))
				{
					Text_BackupDate_Error.Text = "Backup date is required when doing a backup restore.";
					canContinue = false;
				}

				if (canContinue)
				{
					// backupDateSelected is the formatted text built in the date selection
					// handler, not a DateTime.
					config.LoadBackupRecord(backupSiteAndApplicationPath, backupDateSelected);
				}
			}


			// In new or in-place mode nothing is validated, so canContinue stays true and the page
			// always advances.
			if (canContinue)
			{
				window.NavigateToNextPage();
			}
		}

		private void Combo_Site_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var combo = sender as ComboBox;

			var selectedSite = combo.SelectedItem.ToString();
			ApplicationPaths = config.GetApplicationPaths(selectedSite);
			ApplicationPaths.Sort();
			Combo_ApplicationPath.ItemsSource = ApplicationPaths;
			// Clears any path typed or kept from a previously selected site.
			Combo_ApplicationPath.Text = "";
		}

		private void Combo_SiteAndApplicationPath_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox combo = sender as ComboBox;

			var selectedSite = combo.SelectedValue.ToString();
			var backupDates = new List<string>();

			foreach (var bd in backupRecords[selectedSite])
			{
				// The format is fixed-width with the largest unit first, so sorting the strings
				// gives the same order as sorting the times.
				backupDates.Add(bd.ToString("yyyy-MM-dd HH:mm:ss"));
			}

			backupDates.Sort();
			// Sorting ascending and then reversing puts the newest backup first.
			backupDates.Reverse();

			Combo_BackupDate.ItemsSource = backupDates;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			window = Window.GetWindow(this) as MainWindow;
			window.RemoveFollowingLinks();
		}

		private void Radio_Type_NewOrUpgrade_Checked(object sender, RoutedEventArgs e)
		{
			// Guards against the event firing before the grids exist, which can happen while
			// InitializeComponent is still building the page.
			if (Grid_Existing == null)
				return;

			Grid_Existing.IsEnabled = false;
			Grid_Restore.IsEnabled = false;
		}

		private void Radio_Type_Parallel_Checked(object sender, RoutedEventArgs e)
		{
			Grid_Existing.IsEnabled = true;
			Grid_Restore.IsEnabled = false;
		}

		private void Radio_Type_Restore_Checked(object sender, RoutedEventArgs e)
		{
			Grid_Existing.IsEnabled = false;
			Grid_Restore.IsEnabled = true;
		}
	}
}
