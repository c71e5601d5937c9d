/*
 * Builds a read-only summary of the chosen install or restore settings each time the page loads,
 * then hands Back and Install clicks to the host window's navigation. OnLoaded empties the details
 * grid and refills it through three static helpers. Each helper appends a row at the bottom, so
 * rows appear in the order they are called. Every value is read from the shared Configuration
 * singleton. When window.CurrentMode equals "Restore", the source switches from the new web
 * application and web config details to the backup record.
 */
using TelsaTra.Controller;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelsaTra.Pages
{
  public partial class StartInstallPage : UserControl
  {
    /// <summary>
    /// Host window, assigned in OnLoaded; the click handlers use it, so they work only after the
    /// page has loaded.
    /// </summary>
    MainWindow window;
    /// <summary>
    /// Shared settings filled in by earlier pages; this page only reads them.
    /// </summary>
    Configuration config = Configuration.Instance;

    public StartInstallPage()
    {
      InitializeComponent();
      Loaded += OnLoaded;
    }

    /// <summary>
    /// Appends an empty fixed-height row as vertical spacing; a value of 15 gives a 15-pixel gap
    /// between sections.
    /// </summary>
    private static void AddBreakToGrid(Grid grid, int pixels)
    {
      var rowDefinintion = new RowDefinition { Height = new GridLength(pixels) };
      // The row count before insertion is the index of the new last row, so inserting at that
      // index appends.
      var newGridRow = grid.RowDefinitions.Count;
      grid.RowDefinitions.Insert(newGridRow, rowDefinintion);
    }

    /// <summary>
    /// Appends an auto-height row holding a bold heading in column 0.
    /// </summary>
    private static void AddHeadingToGrid(Grid grid, string heading)
    {
      var rowDefinintion = new RowDefinition { Height = System.Windows.GridLength.Auto };
      var newGridRow = grid.RowDefinitions.Count;
      grid.RowDefinitions.Insert(newGridRow, rowDefinintion);

      var detailHeading = new TextBlock()
      {
        Text = heading,
        FontWeight = FontWeights.Bold,
        VerticalAlignment = VerticalAlignment.Center
      };
      detailHeading.SetValue(Grid.RowProperty, newGridRow);
      detailHeading.SetValue(Grid.ColumnProperty, 0);
      grid.Children.Add(detailHeading);
    }

    /// <summary>
    /// Appends an auto-height row with a bold key in column 0 and its value in column 1; the key's
    /// 5-pixel right margin keeps it apart from the value.
    /// </summary>
    private static void AddKeyValueToGrid(Grid grid, string key, string value)
    {
      var rowDefinintion = new RowDefinition { Height = System.Windows.GridLength.Auto };
      var newGridRow = grid.RowDefinitions.Count;
      grid.RowDefinitions.Insert(newGridRow, rowDefinintion);

      var detailKey = new TextBlock()
      {
        Text = key,
        FontWeight = FontWeights.Bold,
        VerticalAlignment = VerticalAlignment.Center,
        Margin = new Thickness(0, 0, 5, 0)
      };
      detailKey.SetValue(Grid.RowProperty, newGridRow);
      detailKey.SetValue(Grid.ColumnProperty, 0);
      grid.Children.Add(detailKey);

      var detailValue = new TextBlock() { Text = value, VerticalAlignment = VerticalAlignment.Center };
      detailValue.SetValue(Grid.RowProperty, newGridRow);
      detailValue.SetValue(Grid.ColumnProperty, 1);
      grid.Children.Add(detailValue);
    }

    private void Button_Back_Click(object sender, RoutedEventArgs e)
    {
      window.NavigateToPreviousPage();
    }

    /// <summary>
    /// Only moves to the next page; OnLoaded sets this button's label to Install or Restore.
    /// </summary>
    private void Button_Install_Click(object sender, RoutedEventArgs e)
    {
      window.NavigateToNextPage();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      // The page expects its host to be a MainWindow, since the following calls use members of
      // that type.
      window = Window.GetWindow(this) as MainWindow;
      window.RemoveFollowingLinks();

      // Clearing both children and row definitions makes a repeat load, such as coming back to
      // this page, rebuild the summary instead of appending a second copy.
      Grid_Details.Children.Clear();
      Grid_Details.RowDefinitions.Clear();

      // Only the exact string "Restore" selects restore wording and sources; any other value,
      // including null, is treated as an install.
      var currentMode = window.CurrentMode;

      TextBlock_Heading.Text = (currentMode == "Restore") ? "Confirm Restore Details" : "Confirm Install Details";
      Button_StartInstall.Content = (currentMode == "Restore") ? "Restore" : "Install";

      AddHeadingToGrid(Grid_Details, "Web Server");

      var webLocation = "";
      if (currentMode == "Restore")
      {
        // Site and path are joined with no separator; site "S" with path "/app" shows "S/app
        // (restore)".
        webLocation = config.BackupRecord.IISSite + config.BackupRecord.IISApplicationPath + " (restore)";
      }
      else
      {
        webLocation = config.NewWebApplicationDetails.SiteName + config.NewWebApplicationDetails.ApplicationPath;
        // IsNewApplication picks the "(new)" suffix; otherwise the target is shown as an upgrade.
        webLocation += (config.NewWebApplicationDetails.IsNewApplication) ? " (new)" : " (upgrade)";
      }

      AddKeyValueToGrid(Grid_Details, "Application:", webLocation);

      // The application pool and master connection rows appear only for an install.
      if (currentMode != "Restore")
      {
        AddKeyValueToGrid(Grid_Details, "Application Pool:", config.NewWebApplicationDetails.ApplicationPool);
        AddKeyValueToGrid(Grid_Details, AppDatabaseType.Master.UserFacingName() + " Connection:", config.NewWebConfigDetails.DBIsUsingIntegratedSecurity ? "Integrated Security" : "Username/Password (" + config.NewWebConfigDetails.DBUsername + ")");
      }

      // A restore lists its zip source and target directory only when the backup record names a
      // zip file; otherwise no file rows are shown.
      if (currentMode == "Restore" && !string.IsNullOrWhiteSpace(config.BackupRecord.ApplicationFilesZipFilename))
      {
        AddKeyValueToGrid(Grid_Details, "Restore Files From Zip File:", config.BackupRecord.ApplicationFilesZipFilename);
        AddKeyValueToGrid(Grid_Details, "Restore Files To Directory:", config.BackupRecord.FilesLocationPath);
      }
      else if (currentMode != "Restore")
      {
        AddKeyValueToGrid(Grid_Details, "Files Location:", config.NewWebApplicationDetails.FilesLocation);
      }

      AddBreakToGrid(Grid_Details, 15);

      AddHeadingToGrid(Grid_Details, "SQL Server");
      AddKeyValueToGrid(Grid_Details, "Credentials:", config.DBConnectionDetails.IsUsingIntegratedSecurity ? "Integrated Security" : "Username/Password (" + config.DBConnectionDetails.Username + ")");

      // Template filled with each database type's user-facing name to form the key label.
      var message = "{0} Database:";
      // In restore mode the master row is left out when the backup has no master record.
      if (currentMode != "Restore")
        AddKeyValueToGrid(Grid_Details, string.Format(message, AppDatabaseType.Master.UserFacingName()), config.NewWebConfigDetails.DorlavexMasterName);
      else if (config.BackupRecord != null && config.BackupRecord.DorlavexMasterBackupRecord != null)
        AddKeyValueToGrid(Grid_Details, string.Format(message, AppDatabaseType.Master.UserFacingName()), config.BackupRecord.DorlavexMasterBackupRecord.DatabaseName);

      if (currentMode != "Restore")
        AddKeyValueToGrid(Grid_Details, string.Format(message, AppDatabaseType.Sync.UserFacingName()), config.NewWebConfigDetails.DorlavexSyncName);
      else if (config.BackupRecord != null && config.BackupRecord.DorlavexSyncBackupRecord != null)
        AddKeyValueToGrid(Grid_Details, string.Format(message, AppDatabaseType.Sync.UserFacingName()), config.BackupRecord.DorlavexSyncBackupRecord.DatabaseName);

      // The CRM row appears in either mode only when the resolved name is not blank.
      var crmDbName = "";
      if (currentMode == "Restore" && config.BackupRecord.DorlavexCRMBackupRecord != null)
      {
        crmDbName = config.BackupRecord.DorlavexCRMBackupRecord.DatabaseName;
      }
      else if (currentMode != "Restore")
      {
        crmDbName = config.NewWebConfigDetails.CRMDatabaseName;
      }
      if (!String.IsNullOrWhiteSpace(crmDbName))
        AddKeyValueToGrid(Grid_Details, string.Format(message, AppDatabaseType.Crm.UserFacingName()), crmDbName);

      // Same rule as CRM: the rebates row is added only for a non-blank name.
      var rebatesDbName = "";
      if (currentMode == "Restore" && config.BackupRecord.DorlavexRebatesBackupRecord != null)
      {
        rebatesDbName = config.BackupRecord.DorlavexRebatesBackupRecord.DatabaseName;
      }
      else if (currentMode != "Restore")
      {
        rebatesDbName = config.NewWebConfigDetails.DorlavexRebatesName;
      }
      if (!String.IsNullOrWhiteSpace(rebatesDbName))
        AddKeyValueToGrid(Grid_Details, string.Format(message, AppDatabaseType.Rebates.UserFacingName()), rebatesDbName);

      AddBreakToGrid(Grid_Details, 15);

      // The licence block appears only when a key was stored by the licence page; the counts are
      // shown as the strings that page stored.
      if (!String.IsNullOrWhiteSpace(config.NewDorlavexMasterDetails.LicenceKey))
      {
        AddKeyValueToGrid(Grid_Details, "Company Name:", config.NewDorlavexMasterDetails.LicenceCompanyName);
        AddKeyValueToGrid(Grid_Details, "Licence Count:", config.NewDorlavexMasterDetails.LicenceUserCount);
        AddKeyValueToGrid(Grid_Details, "Viewer Count:", config.NewDorlavexMasterDetails.LicenceViewerCount);
        AddKeyValueToGrid(Grid_Details, "CRM Count:", config.NewDorlavexMasterDetails.LicenceCRMCount);
        AddKeyValueToGrid(Grid_Details, "Rebates Count:", config.NewDorlavexMasterDetails.LicenceRebatesCount);
        AddKeyValueToGrid(Grid_Details, "Registration Key:", config.NewDorlavexMasterDetails.LicenceKey);
      }
    }
  }
}
