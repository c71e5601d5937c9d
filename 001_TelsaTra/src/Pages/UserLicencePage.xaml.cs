/*
 * Collects licence details, validates every field, and on success stores them in the shared
 * Configuration before moving to the next page. On load, empty text boxes are prefilled from the
 * existing master details. The Next handler first clears old errors, then validates each field so
 * that all problems show at once. The licence key is checked against the parsed counts only after
 * every other field has passed. Coded validation results are turned into readable text by
 * CreateUserFriendlyValidationMessage.
 */
using Dorlavex.Master.Licencing;
using TelsaTra.Controller;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TelsaTra.Pages
{
  public partial class UserLicencePage : UserControl
  {
    MainWindow window;
    /// <summary>
    /// Existing details supply the prefill values and validation inputs; new details receive the
    /// accepted values.
    /// </summary>
    readonly Configuration config = Configuration.Instance;

    public UserLicencePage()
    {
      InitializeComponent();
      Loaded += OnLoaded;
    }

    /// <summary>
    /// The message is a code followed by colon-separated arguments; the code is looked up in
    /// VALIDATION.Messages and used as-is if absent. For example, "CODE:5:10" formats the looked-up
    /// template with "5" and "10".
    /// </summary>
    private static string CreateUserFriendlyValidationMessage(string message) {
      var messageSplit = message.Split(':');
      string messageTemplate;
      if (!global::InstallerLib.Utilities.Constants.VALIDATION.Messages.TryGetValue(messageSplit[0], out messageTemplate))
      {
        messageTemplate = messageSplit[0];
      }

      return (messageSplit.Length == 1)
        ? messageTemplate
        : string.Format(messageTemplate, messageSplit.Skip(1).ToArray());
    }

    private void Button_Back_Click(object sender, RoutedEventArgs e) => window.NavigateToPreviousPage();

    private void Button_Next_Click(object sender, RoutedEventArgs e)
    {
      var companyName = Text_CompanyName.Text;
      var licenceKey = Text_RegistrationKey.Text;
      var licenceCount = Text_LicenceCount.Text;
      var viewerCount = Text_ViewerCount.Text;
      var crmCount = Text_CRMCount.Text;
      var rebatesCount = Text_RebatesCount.Text;
      // Counts stay 0 for any field that fails validation; they are only used once every field is
      // valid.
      var lcount = 0;
      var vcount = 0;
      var ccount = 0;
      var rcount = 0;
      // A null (indeterminate) checkbox state counts as unchecked.
      var financialStatments = CheckBox_FinancialStatements.IsChecked ?? false;
      var isValid = true;

      // Clearing old errors makes only the current attempt's messages visible.
      Text_CompanyName_Error.Text = "";
      Text_LicenceCount_Error.Text = "";
      Text_ViewerCount_Error.Text = "";
      Text_CRMCount_Error.Text = "";
      Text_RebatesCount_Error.Text = "";
      Text_RegistrationKey_Error.Text = "";

      if (string.IsNullOrWhiteSpace(companyName))
      {
        Text_CompanyName_Error.Text = "Company name is required.";
        isValid = false;
      }

      var licenceHelper = new LicenceHelper();

      // Each validator returns null on success or a coded message, and receives the matching
      // existing count from the configuration with the entered text.
      var licenceCountValidationMessage = licenceHelper.ValidateFullLicenceCountString(licenceCount, config.ExistingDorlavexMasterDetails.FullUserCount);
      if (licenceCountValidationMessage != null) {
        Text_LicenceCount_Error.Text = CreateUserFriendlyValidationMessage(licenceCountValidationMessage);
        isValid = false;
      } else Int32.TryParse(licenceCount, out lcount);

      var viewerCountValidationMessage = licenceHelper.ValidateViewerLicenceCountString(viewerCount, config.ExistingDorlavexMasterDetails.ViewerUserCount);
      if (viewerCountValidationMessage != null) {
        Text_ViewerCount_Error.Text = CreateUserFriendlyValidationMessage(viewerCountValidationMessage);
        isValid = false;
      } else Int32.TryParse(viewerCount, out vcount);

      var crmCountValidationMessage = licenceHelper.ValidateCRMLicenceCountString(crmCount, config.ExistingDorlavexMasterDetails.CRMUserCount);
      if (crmCountValidationMessage != null) {
        Text_CRMCount_Error.Text = CreateUserFriendlyValidationMessage(crmCountValidationMessage);
        isValid = false;
      } else Int32.TryParse(crmCount, out ccount);

      var rebatesCountValidationMessage = licenceHelper.ValidateRebatesLicenceCountString(rebatesCount, config.ExistingDorlavexMasterDetails.RebatesUserCount);
      if (rebatesCountValidationMessage != null) {
        Text_RebatesCount_Error.Text = CreateUserFriendlyValidationMessage(rebatesCountValidationMessage);
        isValid = false;
      } else Int32.TryParse(rebatesCount, out rcount);

      if (string.IsNullOrWhiteSpace(licenceKey))
      {
        Text_RegistrationKey_Error.Text = "Licence Key Is Required";
        isValid = false;
      }

      // Runs only when all earlier checks passed, so the key is tested against the parsed counts
      // and the checkbox; the last argument is always false here.
      if (isValid && !licenceHelper.IsLicenceKeyValid(licenceKey, companyName, lcount, vcount, ccount, rcount, financialStatments, false))
      {
        Text_RegistrationKey_Error.Text = "Licence Key Must Be Valid";
        isValid = false;
      }

      if (isValid)
      {
        // Counts are stored as the entered strings, not the parsed integers; StartInstallPage
        // displays them and uses a non-blank key to show the licence block.
        config.NewDorlavexMasterDetails.LicenceCompanyName = companyName;
        config.NewDorlavexMasterDetails.LicenceUserCount = licenceCount;
        config.NewDorlavexMasterDetails.LicenceViewerCount = viewerCount;
        config.NewDorlavexMasterDetails.LicenceCRMCount = crmCount;
        config.NewDorlavexMasterDetails.LicenceRebatesCount = rebatesCount;
        config.NewDorlavexMasterDetails.LicenceKey = licenceKey;
        config.NewDorlavexMasterDetails.FinancialStatements = financialStatments;
        window.NavigateToNextPage();
      }
    }

    /// <summary>
    /// Checking Skip disables the whole form grid; unchecking re-enables it.
    /// </summary>
    private void CheckBox_Skip_Checked(object sender, RoutedEventArgs e) => Grid_Form.IsEnabled = false;

    private void CheckBox_Skip_Unchecked(object sender, RoutedEventArgs e) => Grid_Form.IsEnabled = true;

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      window = Window.GetWindow(this) as MainWindow;
      window.RemoveFollowingLinks();

      // Only empty boxes are prefilled, so text already entered is kept when the page loads again;
      // the checkbox below is overwritten on every load.
      if (string.IsNullOrWhiteSpace(Text_CompanyName.Text)) Text_CompanyName.Text = config.ExistingDorlavexMasterDetails.LicenceCompanyName;
      if (string.IsNullOrWhiteSpace(Text_LicenceCount.Text)) Text_LicenceCount.Text = config.ExistingDorlavexMasterDetails.LicenceUserCount;
      if (string.IsNullOrWhiteSpace(Text_ViewerCount.Text)) Text_ViewerCount.Text = config.ExistingDorlavexMasterDetails.LicenceViewerCount;
      if (string.IsNullOrWhiteSpace(Text_CRMCount.Text)) Text_CRMCount.Text = config.ExistingDorlavexMasterDetails.LicenceCRMCount;
      if (string.IsNullOrWhiteSpace(Text_RebatesCount.Text)) Text_RebatesCount.Text = config.ExistingDorlavexMasterDetails.LicenceRebatesCount;
      CheckBox_FinancialStatements.IsChecked = config.ExistingDorlavexMasterDetails.FinancialStatements;
      if (string.IsNullOrWhiteSpace(Text_RegistrationKey.Text)) Text_RegistrationKey.Text = config.ExistingDorlavexMasterDetails.LicenceKey;
    }
  }
}
