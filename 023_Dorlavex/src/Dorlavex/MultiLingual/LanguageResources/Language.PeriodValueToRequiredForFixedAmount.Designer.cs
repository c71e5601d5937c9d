namespace Dorlavex.MultiLingual.LanguageResources {
    using Dorlavex.Branding;
    using System;
    
    
    public static partial class Language {

        /// <summary>
        ///   Looks up a localized string similar to {0} is not a valid date value expression..
        /// </summary>
        public static string PeriodValuePlaceholderIsNotADate {
            get {
                return resourceManager.GetString("PeriodValuePlaceholderIsNotADate");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Variance.
        /// </summary>
        public static string PeriodVariance {
            get {
                return resourceManager.GetString("PeriodVariance");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Period is too long to fit in the selected Column.
        /// </summary>
        public static string PERIOD_TOO_LONG {
            get {
                return resourceManager.GetString("PERIOD_TOO_LONG");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Detailed Logs.
        /// </summary>
        public static string PermissionDetailedLogs {
            get {
                return resourceManager.GetString("PermissionDetailedLogs");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Permissions.
        /// </summary>
        public static string Permissions {
            get {
                return resourceManager.GetString("Permissions");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to per month.
        /// </summary>
        public static string PerMonth {
            get {
                return resourceManager.GetString("PerMonth");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Personal.
        /// </summary>
        public static string Personal {
            get {
                return resourceManager.GetString("Personal");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Personal Appointments.
        /// </summary>
        public static string PersonalAppointment {
            get {
                return resourceManager.GetString("PersonalAppointment");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Personal Favourites.
        /// </summary>
        public static string PersonalFavourites {
            get {
                return resourceManager.GetString("PersonalFavourites");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to per year.
        /// </summary>
        public static string PerYear {
            get {
                return resourceManager.GetString("PerYear");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dorlavex.
        /// </summary>
        public static string Dorlavex {
            get {
                return resourceManager.GetString("Dorlavex").Replace("Dorlavex", brand.Core.Name);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Your {{brand}} account has being locked for at least 15 minutes due to exceeding the maximum allowed password attempts..
        /// </summary>
        public static string DorlavexAccountTimeout {
            get {
                return resourceManager.GetString("DorlavexAccountTimeout").Replace("{{brand}}", brand.Core.Name);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Scheduled Jobs.
        /// </summary>
        public static string DorlavexConnect {
            get {
                return resourceManager.GetString("DorlavexConnect");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexConnect has been saved.
        /// </summary>
        public static string DorlavexConnectHasBeenSaved {
            get {
                return resourceManager.GetString("DorlavexConnectHasBeenSaved");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The provided DorlavexConnect ID is not valid.
        /// </summary>
        public static string DorlavexConnectIdIsNotValid {
            get {
                return resourceManager.GetString("DorlavexConnectIdIsNotValid");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexConnect run is being cancelled. Please refresh the page for the updated status.
        /// </summary>
        public static string DorlavexConnectIsBeingCancelled {
            get {
                return resourceManager.GetString("DorlavexConnectIsBeingCancelled");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexConnect is up to date..
        /// </summary>
        public static string DorlavexConnectIsUpToDate {
            get {
                return resourceManager.GetString("DorlavexConnectIsUpToDate");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The DorlavexConnect run history log does not exist.
        /// </summary>
        public static string DorlavexConnectRunHistoryLogDoesNotExist {
            get {
                return resourceManager.GetString("DorlavexConnectRunHistoryLogDoesNotExist");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexConnects.
        /// </summary>
        public static string DorlavexConnects {
            get {
                return resourceManager.GetString("DorlavexConnects");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexConnect version.
        /// </summary>
        public static string DorlavexConnectVersion {
            get {
                return resourceManager.GetString("DorlavexConnectVersion");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Provided DorlavexConnect Version ID is not valid.
        /// </summary>
        public static string DorlavexConnectVersionIdIsNotValid {
            get {
                return resourceManager.GetString("DorlavexConnectVersionIdIsNotValid");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexConnect was cancelled.
        /// </summary>
        public static string DorlavexConnectWasCancelled {
            get {
                return resourceManager.GetString("DorlavexConnectWasCancelled");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexCRM.
        /// </summary>
        public static string DorlavexCRM {
            get {
                return resourceManager.GetString("DorlavexCRM").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexCRM .
        /// </summary>
        public static string DorlavexCRM_ {
            get {
                return resourceManager.GetString("DorlavexCRM_").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexDatabase Table.
        /// </summary>
        public static string DorlavexDatabaseTable {
            get {
                return resourceManager.GetString("DorlavexDatabaseTable").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexFinancial Statements.
        /// </summary>
        public static string DorlavexFinancialStatements {
            get {
                return resourceManager.GetString("DorlavexFinancialStatements").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexGenie.
        /// </summary>
        public static string DorlavexGenie {
            get {
                return resourceManager.GetString("DorlavexGenie").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexGrid.
        /// </summary>
        public static string DorlavexGrid {
            get {
                return resourceManager.GetString("DorlavexGrid").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dorlavex in general.
        /// </summary>
        public static string DorlavexInGeneral {
            get {
                return resourceManager.GetString("DorlavexInGeneral").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dorlavex is currently unavailable.
        /// </summary>
        public static string DorlavexIsCurrentlyUnavailable {
            get {
                return resourceManager.GetString("DorlavexIsCurrentlyUnavailable").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexLimited.
        /// </summary>
        public static string DorlavexLimited {
            get {
                return resourceManager.GetString("DorlavexLimited").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexNested Grid.
        /// </summary>
        public static string DorlavexNestedGrid {
            get {
                return resourceManager.GetString("DorlavexNestedGrid").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexOverall.
        /// </summary>
        public static string DorlavexOverall {
            get {
                return resourceManager.GetString("DorlavexOverall").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {{brand}} Password Reset.
        /// </summary>
        public static string DorlavexPasswordReset {
            get {
                return resourceManager.GetString("DorlavexPasswordReset").Replace("{{brand}}", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DorlavexRebates.
        /// </summary>
        public static string DorlavexRebates {
            get {
                return resourceManager.GetString("DorlavexRebates").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your {{brand}} sign in details are below..
        /// </summary>
        public static string DorlavexSignInDetails {
            get {
                return resourceManager.GetString("DorlavexSignInDetails").Replace("{{brand}}", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &apos;Dorlavex&apos; is reserved for internal system use..
        /// </summary>
        public static string DorlavexUsernameIsReserved {
            get {
                return resourceManager.GetString("DorlavexUsernameIsReserved").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dorlavex version.
        /// </summary>
        public static string DorlavexVersion {
            get {
                return resourceManager.GetString("DorlavexVersion").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phone.
        /// </summary>
        public static string Phone {
            get {
                return resourceManager.GetString("Phone");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phone Log.
        /// </summary>
        public static string PhoneLog {
            get {
                return resourceManager.GetString("PhoneLog");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Picklist.
        /// </summary>
        public static string Picklist {
            get {
                return resourceManager.GetString("Picklist");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pie.
        /// </summary>
        public static string Pie {
            get {
                return resourceManager.GetString("Pie");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pie charts do not support a Positive/Negative Measure Layout ..
        /// </summary>
        public static string PieChartsDoNotSupportThisMode {
            get {
                return resourceManager.GetString("PieChartsDoNotSupportThisMode");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pie charts only support a single Measure at the current time..
        /// </summary>
        public static string PieChartsOnlySupportOneMeasure {
            get {
                return resourceManager.GetString("PieChartsOnlySupportOneMeasure");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pink.
        /// </summary>
        public static string Pink {
            get {
                return resourceManager.GetString("Pink");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A placeholder file with this path is present in the project&apos;s primary location..
        /// </summary>
        public static string PlaceholderOverLocal {
            get {
                return resourceManager.GetString("PlaceholderOverLocal");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please .
        /// </summary>
        public static string Please {
            get {
                return resourceManager.GetString("Please");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please check contents of the selected file and try again..
        /// </summary>
        public static string PleaseCheckContentsOfTheSelectedFileAndTryAgain {
            get {
                return resourceManager.GetString("PleaseCheckContentsOfTheSelectedFileAndTryAgain");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please check with your Administrator or learn more about Permissions here..
        /// </summary>
        public static string PleaseCheckWithYourAdministratorOrLearnMoreAboutPermissionsHere {
            get {
                return resourceManager.GetString("PleaseCheckWithYourAdministratorOrLearnMoreAboutPermissionsHere");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please click the Unsubscribe button to stop receiving email..
        /// </summary>
        public static string PleaseClickTheUnsubscribeButtonToStopReceivingEmail {
            get {
                return resourceManager.GetString("PleaseClickTheUnsubscribeButtonToStopReceivingEmail");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please close this dialog and try again..
        /// </summary>
        public static string PleaseCloseThisDialogAndTryAgain {
            get {
                return resourceManager.GetString("PleaseCloseThisDialogAndTryAgain");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please contact your Administrator..
        /// </summary>
        public static string PleaseContactYourAdministrator {
            get {
                return resourceManager.GetString("PleaseContactYourAdministrator");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enable JavaScript or use a supported browser..
        /// </summary>
        public static string PleaseEnableJavaScriptOrUseASupportedBrowser {
            get {
                return resourceManager.GetString("PleaseEnableJavaScriptOrUseASupportedBrowser");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter a date in the format yyyy-mm-dd.
        /// </summary>
        public static string PleaseEnterADateInTheFormatOfYYYYMMDD {
            get {
                return resourceManager.GetString("PleaseEnterADateInTheFormatOfYYYYMMDD");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter a display name..
        /// </summary>
        public static string PleaseEnterADisplayName {
            get {
                return resourceManager.GetString("PleaseEnterADisplayName");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter a Heading..
        /// </summary>
        public static string PleaseEnterAHeading {
            get {
                return resourceManager.GetString("PleaseEnterAHeading");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter a time in the  format HH:MM (24hr format)..
        /// </summary>
        public static string PleaseEnterATimeInTheFormatOfHHMM {
            get {
                return resourceManager.GetString("PleaseEnterATimeInTheFormatOfHHMM");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter a unique Heading.
        /// </summary>
        public static string PleaseEnterAUniqueHeading {
            get {
                return resourceManager.GetString("PleaseEnterAUniqueHeading");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter a unique name..
        /// </summary>
        public static string PleaseEnterAUniqueName {
            get {
                return resourceManager.GetString("PleaseEnterAUniqueName");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter whole numbers only..
        /// </summary>
        public static string PleaseEnterWholeNumbersOnly {
            get {
                return resourceManager.GetString("PleaseEnterWholeNumbersOnly");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please provide an email address to continue..
        /// </summary>
        public static string PleaseProvideAnEmailAddressToContinue {
            get {
                return resourceManager.GetString("PleaseProvideAnEmailAddressToContinue");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please reload.
        /// </summary>
        public static string PleaseReload {
            get {
                return resourceManager.GetString("PleaseReload");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please resolve the problems and try again..
        /// </summary>
        public static string PleaseResolveTheProblemsAndTryAgain {
            get {
                return resourceManager.GetString("PleaseResolveTheProblemsAndTryAgain");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ;PleaseRestoreMissingItems.
        /// </summary>
        public static string PleaseRestoreMissingItems {
            get {
                return resourceManager.GetString("PleaseRestoreMissingItems");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please restore missing mappings..
        /// </summary>
        public static string PleaseRestoreMissingMappings {
            get {
                return resourceManager.GetString("PleaseRestoreMissingMappings");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please revise filters (as these columns are not available in the newly added {0}).
        /// </summary>
        public static string PleaseReviseFiltersAsTheseColumnsAreNotAvailableInTheNewlyAddedDataItem_ {
            get {
                return resourceManager.GetString("PleaseReviseFiltersAsTheseColumnsAreNotAvailableInTheNewlyAddedDataItem_");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select a column.
        /// </summary>
        public static string PleaseSelectAColumn {
            get {
                return resourceManager.GetString("PleaseSelectAColumn");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select a file for uploading before proceeding.
        /// </summary>
        public static string PleaseSelectAFileForUploadingBeforeProceeding {
            get {
                return resourceManager.GetString("PleaseSelectAFileForUploadingBeforeProceeding");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select an image file..
        /// </summary>
        public static string PleaseSelectAnImageFile {
            get {
                return resourceManager.GetString("PleaseSelectAnImageFile");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select at least one database from the list..
        /// </summary>
        public static string PleaseSelectAtLeastOneDatabaseFromTheList {
            get {
                return resourceManager.GetString("PleaseSelectAtLeastOneDatabaseFromTheList");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select a value from the list.
        /// </summary>
        public static string PleaseSelectAValueFromTheList {
            get {
                return resourceManager.GetString("PleaseSelectAValueFromTheList");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select one or more users from the User Table..
        /// </summary>
        public static string PleaseSelectOneOrMoreUsersFromTheUserTable {
            get {
                return resourceManager.GetString("PleaseSelectOneOrMoreUsersFromTheUserTable");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please select ....
        /// </summary>
        public static string PleaseSelectPlaceholder {
            get {
                return resourceManager.GetString("PleaseSelectPlaceholder");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please sign in using SSO..
        /// </summary>
        public static string PleaseSignInUsingSSO {
            get {
                return resourceManager.GetString("PleaseSignInUsingSSO");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please upload a file..
        /// </summary>
        public static string PleaseUploadAFile {
            get {
                return resourceManager.GetString("PleaseUploadAFile");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please upload an Excel, CSV or txt file..
        /// </summary>
        public static string PleaseUploadAnExcelCSVOrTxtFile {
            get {
                return resourceManager.GetString("PleaseUploadAnExcelCSVOrTxtFile");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please wait.
        /// </summary>
        public static string PleaseWait {
            get {
                return resourceManager.GetString("PleaseWait");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please wait {0} and try signing in again..
        /// </summary>
        public static string PleaseWaitXAndTrySigningInAgain {
            get {
                return resourceManager.GetString("PleaseWaitXAndTrySigningInAgain");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Populate.
        /// </summary>
        public static string Populate {
            get {
                return resourceManager.GetString("Populate");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Port.
        /// </summary>
        public static string Port {
            get {
                return resourceManager.GetString("Port");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Portrait.
        /// </summary>
        public static string Portrait {
            get {
                return resourceManager.GetString("Portrait");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Post.
        /// </summary>
        public static string Post {
            get {
                return resourceManager.GetString("Post");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Postcode.
        /// </summary>
        public static string Postcode {
            get {
                return resourceManager.GetString("Postcode");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Posted.
        /// </summary>
        public static string Posted {
            get {
                return resourceManager.GetString("Posted");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Posted Transaction details.
        /// </summary>
        public static string PostedTransactionDetails {
            get {
                return resourceManager.GetString("PostedTransactionDetails");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Posted Transactions Deleted.
        /// </summary>
        public static string PostedTransactionsDeleted {
            get {
                return resourceManager.GetString("PostedTransactionsDeleted");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to calculate post data due to: {0}.
        /// </summary>
        public static string PostingCalculationFailed {
            get {
                return resourceManager.GetString("PostingCalculationFailed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Post-Sync Action.
        /// </summary>
        public static string PostSyncAction {
            get {
                return resourceManager.GetString("PostSyncAction");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Post-Sync Actions.
        /// </summary>
        public static string PostSyncActions {
            get {
                return resourceManager.GetString("PostSyncActions");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prefix.
        /// </summary>
        public static string Prefix {
            get {
                return resourceManager.GetString("Prefix");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prefix cannot contain a &apos;|&apos; (pipe) symbol.
        /// </summary>
        public static string PrefixCannotContainAPipe {
            get {
                return resourceManager.GetString("PrefixCannotContainAPipe");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prefix:.
        /// </summary>
        public static string PrefixColon {
            get {
                return resourceManager.GetString("PrefixColon");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preparing to calculate....
        /// </summary>
        public static string PreparingToCalculate {
            get {
                return resourceManager.GetString("PreparingToCalculate");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Presentation.
        /// </summary>
        public static string Presentation {
            get {
                return resourceManager.GetString("Presentation");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Presentations.
        /// </summary>
        public static string Presentations {
            get {
                return resourceManager.GetString("Presentations");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prevent users from changing password.
        /// </summary>
        public static string PreventUsersFromChangingPassword {
            get {
                return resourceManager.GetString("PreventUsersFromChangingPassword");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preview.
        /// </summary>
        public static string Preview {
            get {
                return resourceManager.GetString("Preview");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preview Rows.
        /// </summary>
        public static string PreviewRows {
            get {
                return resourceManager.GetString("PreviewRows");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preview Top 10.
        /// </summary>
        public static string PreviewTop10 {
            get {
                return resourceManager.GetString("PreviewTop10");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preview is no longer available. Please retry..
        /// </summary>
        public static string Preview_IsNoLongerAvailable {
            get {
                return resourceManager.GetString("Preview_IsNoLongerAvailable");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous.
        /// </summary>
        public static string Previous {
            get {
                return resourceManager.GetString("Previous");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous (comment below).
        /// </summary>
        public static string PreviousCommentBelow {
            get {
                return resourceManager.GetString("PreviousCommentBelow");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous month.
        /// </summary>
        public static string PreviousMonth {
            get {
                return resourceManager.GetString("PreviousMonth");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous page.
        /// </summary>
        public static string PreviousPage {
            get {
                return resourceManager.GetString("PreviousPage");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous Period.
        /// </summary>
        public static string PreviousPeriod {
            get {
                return resourceManager.GetString("PreviousPeriod");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous stream.
        /// </summary>
        public static string PreviousStream {
            get {
                return resourceManager.GetString("PreviousStream");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous Year.
        /// </summary>
        public static string PreviousYear {
            get {
                return resourceManager.GetString("PreviousYear");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous Year (based on).
        /// </summary>
        public static string PreviousYearBasedOn {
            get {
                return resourceManager.GetString("PreviousYearBasedOn");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous Year (based on):.
        /// </summary>
        public static string PreviousYearBasedOnParentheses {
            get {
                return resourceManager.GetString("PreviousYearBasedOnParentheses");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The Previous Period end year can&apos;t come before the start date.
        /// </summary>
        public static string PREVIOUS_PERIOD_END_BEFORE_START {
            get {
                return resourceManager.GetString("PREVIOUS_PERIOD_END_BEFORE_START");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Primary Contact.
        /// </summary>
        public static string PrimaryContact {
            get {
                return resourceManager.GetString("PrimaryContact");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Primary Value.
        /// </summary>
        public static string PrimaryValue {
            get {
                return resourceManager.GetString("PrimaryValue");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Print.
        /// </summary>
        public static string Print {
            get {
                return resourceManager.GetString("Print");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prior previous.
        /// </summary>
        public static string PriorPrevious {
            get {
                return resourceManager.GetString("PriorPrevious");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Proceed?.
        /// </summary>
        public static string ProceedQ {
            get {
                return resourceManager.GetString("ProceedQ");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing.
        /// </summary>
        public static string Processing {
            get {
                return resourceManager.GetString("Processing");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing Pending.
        /// </summary>
        public static string ProcessingPending {
            get {
                return resourceManager.GetString("ProcessingPending");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing Start Time.
        /// </summary>
        public static string ProcessingStartTime {
            get {
                return resourceManager.GetString("ProcessingStartTime");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing Status.
        /// </summary>
        public static string ProcessingStatus {
            get {
                return resourceManager.GetString("ProcessingStatus");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Product Dimension.
        /// </summary>
        public static string ProductDimension {
            get {
                return resourceManager.GetString("ProductDimension");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Documentation.
        /// </summary>
        public static string ProductDocumentation {
            get {
                return resourceManager.GetString("ProductDocumentation");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Product Name.
        /// </summary>
        public static string ProductName {
            get {
                return resourceManager.GetString("ProductName");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profile.
        /// </summary>
        public static string Profile {
            get {
                return resourceManager.GetString("Profile");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profile Picture.
        /// </summary>
        public static string ProfilePicture {
            get {
                return resourceManager.GetString("ProfilePicture");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profile picture successfully updated.
        /// </summary>
        public static string ProfilePictureSuccessfullyUpdated {
            get {
                return resourceManager.GetString("ProfilePictureSuccessfullyUpdated");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profiles.
        /// </summary>
        public static string Profiles {
            get {
                return resourceManager.GetString("Profiles");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prof..
        /// </summary>
        public static string Prof_ {
            get {
                return resourceManager.GetString("Prof_");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Project.
        /// </summary>
        public static string Project {
            get {
                return resourceManager.GetString("Project");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Project ID is required, no ID was provided..
        /// </summary>
        public static string ProjectIDWasNotProvided {
            get {
                return resourceManager.GetString("ProjectIDWasNotProvided");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Project not found.
        /// </summary>
        public static string ProjectNotFound {
            get {
                return resourceManager.GetString("ProjectNotFound");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This project may have been archived or accessed under another project..
        /// </summary>
        public static string ProjectNotFoundMessage {
            get {
                return resourceManager.GetString("ProjectNotFoundMessage");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please check your URL or contact your support team..
        /// </summary>
        public static string ProjectNotFoundSuggestion {
            get {
                return resourceManager.GetString("ProjectNotFoundSuggestion");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Projects.
        /// </summary>
        public static string Projects {
            get {
                return resourceManager.GetString("Projects");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Project Setup.
        /// </summary>
        public static string ProjectSetup {
            get {
                return resourceManager.GetString("ProjectSetup");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NoProject Ref Found.
        /// </summary>
        public static string PROJECT_NOT_FOUND {
            get {
                return resourceManager.GetString("PROJECT_NOT_FOUND");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Promote.
        /// </summary>
        public static string PromoteDatabaseSequence {
            get {
                return resourceManager.GetString("PromoteDatabaseSequence");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {{brand}} was not able to load data in the time allotted. This could be caused by structural changes to your database, such as column name changes or new foreign key indexes. Please refresh this page to load new data..
        /// </summary>
        public static string PromptRefreshDialogMessage {
            get {
                return resourceManager.GetString("PromptRefreshDialogMessage");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Properties.
        /// </summary>
        public static string Properties {
            get {
                return resourceManager.GetString("Properties");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Properties (?).
        /// </summary>
        public static string Properties_0_ {
            get {
                return resourceManager.GetString("Properties_0_");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Property.
        /// </summary>
        public static string Property {
            get {
                return resourceManager.GetString("Property");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected property does not exist. Please revise the Query or contact your database admin..
        /// </summary>
        public static string PropertyDoesNotExist {
            get {
                return resourceManager.GetString("PropertyDoesNotExist");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Property Lookup.
        /// </summary>
        public static string PropertyLookup {
            get {
                return resourceManager.GetString("PropertyLookup");
            }
        }
    
        /// <summary>
        ///   Looks up a localized string similar to Property:{0} Equal to Value:{1}.
        /// </summary>
        public static string PropertyXEqualToValueY {
            get {
                return resourceManager.GetString("PropertyXEqualToValueY");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Property:{0} Not Equal to Value:{1}.
        /// </summary>
        public static string PropertyXNotEqualToValueY {
            get {
                return resourceManager.GetString("PropertyXNotEqualToValueY");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to pro rata.
        /// </summary>
        public static string ProRata {
            get {
                return resourceManager.GetString("ProRata");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Month based rules will not be pro rated..
        /// </summary>
        public static string ProRataCalculationsMustCoverWholeMonths {
            get {
                return resourceManager.GetString("ProRataCalculationsMustCoverWholeMonths");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Can only pro rata month calculations.
        /// </summary>
        public static string ProRataOnlyAvailableForMonthBasedRules {
            get {
                return resourceManager.GetString("ProRataOnlyAvailableForMonthBasedRules");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to pro rata:.
        /// </summary>
        public static string ProRataParentheses {
            get {
                return resourceManager.GetString("ProRataParentheses");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prototype.
        /// </summary>
        public static string Prototype {
            get {
                return resourceManager.GetString("Prototype");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The provided source type is not supported. Please make sure the provided file is a free form legacy OLAP cube source..
        /// </summary>
        public static string ProvidedSourceTypeIsNotSupported {
            get {
                return resourceManager.GetString("ProvidedSourceTypeIsNotSupported");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The provided user template is not valid..
        /// </summary>
        public static string ProvidedUserTemplateIsNotValid {
            get {
                return resourceManager.GetString("ProvidedUserTemplateIsNotValid");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Provide &apos;{0}&apos; for the bracket at position {1}..
        /// </summary>
        public static string Provide_ForTheBracketAtPosition_ {
            get {
                return resourceManager.GetString("Provide_ForTheBracketAtPosition_");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Purge.
        /// </summary>
        public static string Purge {
            get {
                return resourceManager.GetString("Purge");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Purple.
        /// </summary>
        public static string Purple {
            get {
                return resourceManager.GetString("Purple");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quantity.
        /// </summary>
        public static string Quantity {
            get {
                return resourceManager.GetString("Quantity");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quantity Scalar Variable.
        /// </summary>
        public static string QuantityScalarVariable {
            get {
                return resourceManager.GetString("QuantityScalarVariable");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quarter.
        /// </summary>
        public static string Quarter {
            get {
                return resourceManager.GetString("Quarter");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quarterly.
        /// </summary>
        public static string Quarterly {
            get {
                return resourceManager.GetString("Quarterly");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Queries.
        /// </summary>
        public static string Queries {
            get {
                return resourceManager.GetString("Queries");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Query.
        /// </summary>
        public static string Query {
            get {
                return resourceManager.GetString("Query");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Query contains a forbidden Pivot request..
        /// </summary>
        public static string QueryContainsForbiddenRequest {
            get {
                return resourceManager.GetString("QueryContainsForbiddenRequest");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The provided query doesn&apos;t contain expected mappable properties..
        /// </summary>
        public static string QueryDoesNotContainMappableProperties {
            get {
                return resourceManager.GetString("QueryDoesNotContainMappableProperties");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The provided query index is incorrect..
        /// </summary>
        public static string QueryIndexIsIncorrect {
            get {
                return resourceManager.GetString("QueryIndexIsIncorrect");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Query Information.
        /// </summary>
        public static string QueryInformation {
            get {
                return resourceManager.GetString("QueryInformation");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The provided query is not valid.
        /// </summary>
        public static string QueryIsInvalid {
            get {
                return resourceManager.GetString("QueryIsInvalid");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The provided query isn&apos;t valid. Please ensure the provided query is using &apos;Sum&apos; as Summary Type..
        /// </summary>
        public static string QueryIsInvalidForSummary {
            get {
                return resourceManager.GetString("QueryIsInvalidForSummary");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to QueryJson.
        /// </summary>
        public static string QueryJson {
            get {
                return resourceManager.GetString("QueryJson");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The provided query Grid property or Widget chart type is incorrect..
        /// </summary>
        public static string QueryKindOrChartTypeIsIncorrect {
            get {
                return resourceManager.GetString("QueryKindOrChartTypeIsIncorrect");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Query Logs.
        /// </summary>
        public static string QueryLogs {
            get {
                return resourceManager.GetString("QueryLogs");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Variances are available only for Table Grids and Line Charts..
        /// </summary>
        public static string QueryModeIsNotVariance {
            get {
                return resourceManager.GetString("QueryModeIsNotVariance");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Query must be saved as a favorite to export it as an embedded view.
        /// </summary>
        public static string QueryMustBeSavedAsAFavoriteToExportItAsAnEmbeddedView {
            get {
                return resourceManager.GetString("QueryMustBeSavedAsAFavoriteToExportItAsAnEmbeddedView");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Query Page.
        /// </summary>
        public static string QueryPage {
            get {
                return resourceManager.GetString("QueryPage");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Query Plan.
        /// </summary>
        public static string QueryPlan {
            get {
                return resourceManager.GetString("QueryPlan");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The query plan is out of date; please click the refresh button to update it..
        /// </summary>
        public static string QueryPlanIsOutOfDate {
            get {
                return resourceManager.GetString("QueryPlanIsOutOfDate");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Activity.
        /// </summary>
        public static string QueryScreen_Activity {
            get {
                return resourceManager.GetString("QueryScreen_Activity");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ActivityFilter.
        /// </summary>
        public static string QueryScreen_ActivityFilter {
            get {
                return resourceManager.GetString("QueryScreen_ActivityFilter");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to All.
        /// </summary>
        public static string QueryScreen_All {
            get {
                return resourceManager.GetString("QueryScreen_All");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Excel export has completed..
        /// </summary>
        public static string QueryScreen_ExportComplete {
            get {
                return resourceManager.GetString("QueryScreen_ExportComplete");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Excel export has failed..
        /// </summary>
        public static string QueryScreen_ExportFailed {
            get {
                return resourceManager.GetString("QueryScreen_ExportFailed");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An Excel export is in progress..
        /// </summary>
        public static string QueryScreen_ExportInProgress {
            get {
                return resourceManager.GetString("QueryScreen_ExportInProgress");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Nest.
        /// </summary>
        public static string QueryScreen_Grid_Nest {
            get {
                return resourceManager.GetString("QueryScreen_Grid_Nest");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There has been no activity for this report.
        /// </summary>
        public static string QueryScreen_NoActivity {
            get {
                return resourceManager.GetString("QueryScreen_NoActivity");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The request is too big for the executing solver. Please decrease the number of properties, specify a filter or decrease the limit number..
        /// </summary>
        public static string QueryTooBig {
            get {
                return resourceManager.GetString("QueryTooBig");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Query URL.
        /// </summary>
        public static string QueryURL {
            get {
                return resourceManager.GetString("QueryURL");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No URL configured for query.
        /// </summary>
        public static string QueryURLNotConfigured {
            get {
                return resourceManager.GetString("QueryURLNotConfigured");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Query Widget Update Delta.
        /// </summary>
        public static string QueryWidgetUpdateDelta {
            get {
                return resourceManager.GetString("QueryWidgetUpdateDelta");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Queued.
        /// </summary>
        public static string Queued {
            get {
                return resourceManager.GetString("Queued");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quick access to my work.
        /// </summary>
        public static string QuickAccessToMyWork {
            get {
                return resourceManager.GetString("QuickAccessToMyWork");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Radar.
        /// </summary>
        public static string Radar {
            get {
                return resourceManager.GetString("Radar");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Radius Values.
        /// </summary>
        public static string RadiusValues {
            get {
                return resourceManager.GetString("RadiusValues");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Range.
        /// </summary>
        public static string Range {
            get {
                return resourceManager.GetString("Range");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ranges overlap each other.
        /// </summary>
        public static string RANGES_OVERLAP_EACH_OTHER {
            get {
                return resourceManager.GetString("RANGES_OVERLAP_EACH_OTHER");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rate Limiting.
        /// </summary>
        public static string RateLimiting {
            get {
                return resourceManager.GetString("RateLimiting");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ready to Activate.
        /// </summary>
        public static string ReadyToActivate {
            get {
                return resourceManager.GetString("ReadyToActivate");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rebate.
        /// </summary>
        public static string Rebate {
            get {
                return resourceManager.GetString("Rebate");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rebate cannot be edited as it has posted transactions..
        /// </summary>
        public static string RebateCannotBeEditedAsItHasPostedTransactions {
            get {
                return resourceManager.GetString("RebateCannotBeEditedAsItHasPostedTransactions");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rebate Rule.
        /// </summary>
        public static string RebateRule {
            get {
                return resourceManager.GetString("RebateRule");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rebates.
        /// </summary>
        public static string Rebates {
            get {
                return resourceManager.GetString("Rebates");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rebates Count.
        /// </summary>
        public static string RebatesCount {
            get {
                return resourceManager.GetString("RebatesCount");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rebates is currently unavailable.
        /// </summary>
        public static string RebatesIsCurrentlyUnavailable {
            get {
                return resourceManager.GetString("RebatesIsCurrentlyUnavailable");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rebates is disabled.
        /// </summary>
        public static string RebatesIsDisabled {
            get {
                return resourceManager.GetString("RebatesIsDisabled");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rebates Licence.
        /// </summary>
        public static string RebatesLicence {
            get {
                return resourceManager.GetString("RebatesLicence");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Management of Rebate entities is disabled as the project is inactive..
        /// </summary>
        public static string Rebates_ButtonIsDisabledBecauseProjectIsInactive {
            get {
                return resourceManager.GetString("Rebates_ButtonIsDisabledBecauseProjectIsInactive");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No more Rebate Configurations are allowed, please contact your Administrator.
        /// </summary>
        public static string REBATES_LICENCE_COUNT_EXCEEDED {
            get {
                return resourceManager.GetString("REBATES_LICENCE_COUNT_EXCEEDED");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rebuild Later.
        /// </summary>      
        public static string RebuildLater {
            get {
                return resourceManager.GetString("RebuildLater");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rebuild now.
        /// </summary>
        public static string RebuildNow {
            get {
                return resourceManager.GetString("RebuildNow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Recalculate Now.
        /// </summary>        
        public static string RecalculateNow {
            get {
                return resourceManager.GetString("RecalculateNow");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Receivable.
        /// </summary>
        public static string Receivable {
            get {
                return resourceManager.GetString("Receivable");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Receivable or Payable must be enabled.
        /// </summary>
        public static string ReceivableOrPayableMustBeEnabled {
            get {
                return resourceManager.GetString("ReceivableOrPayableMustBeEnabled");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Receive From Dimension.
        /// </summary>
        public static string ReceiveFromDimension {
            get {
                return resourceManager.GetString("ReceiveFromDimension");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Receive From Entity.
        /// </summary>
        public static string ReceiveFromEntity {
            get {
                return resourceManager.GetString("ReceiveFromEntity");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recent.
        /// </summary>
        public static string Recent {
            get {
                return resourceManager.GetString("Recent");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recents.
        /// </summary>
        public static string Recents {
            get {
                return resourceManager.GetString("Recents");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} records could not be mapped.
        /// </summary>
        public static string RecordsCouldNotBeMapped {
            get {
                return resourceManager.GetString("RecordsCouldNotBeMapped");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Red.
        /// </summary>
        public static string Red {
            get {
                return resourceManager.GetString("Red");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Red Alert.
        /// </summary>
        public static string RedAlert {
            get {
                return resourceManager.GetString("RedAlert");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Red and Green Percent Variances.
        /// </summary>
        public static string RedGreenPercentVariances {
            get {
                return resourceManager.GetString("RedGreenPercentVariances");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reference Period End Month.
        /// </summary>
        public static string ReferencePeriodEndMonth {
            get {
                return resourceManager.GetString("ReferencePeriodEndMonth");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reference Period Start Month.
        /// </summary>
        public static string ReferencePeriodStartMonth {
            get {
                return resourceManager.GetString("ReferencePeriodStartMonth");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh.
        /// </summary>
        public static string Refresh {
            get {
                return resourceManager.GetString("Refresh");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refreshing data....
        /// </summary>
        public static string RefreshingData {
            get {
                return resourceManager.GetString("RefreshingData");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Registration Key.
        /// </summary>
        public static string RegistrationKey {
            get {
                return resourceManager.GetString("RegistrationKey");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Related Entity.
        /// </summary>
        public static string RelatedEntity {
            get {
                return resourceManager.GetString("RelatedEntity");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Related ID Column.
        /// </summary>
        public static string RelatedIDColumn {
            get {
                return resourceManager.GetString("RelatedIDColumn");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Related to.
        /// </summary>
        public static string RelatedTo {
            get {
                return resourceManager.GetString("RelatedTo");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Relative.
        /// </summary>
        public static string Relative {
            get {
                return resourceManager.GetString("Relative");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Relative URL.
        /// </summary>
        public static string RelativeURL {
            get {
                return resourceManager.GetString("RelativeURL");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reload.
        /// </summary>
        public static string Reload {
            get {
                return resourceManager.GetString("Reload");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remember Me.
        /// </summary>
        public static string RememberMe {
            get {
                return resourceManager.GetString("RememberMe");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        public static string Remove {
            get {
                return resourceManager.GetString("Remove");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove External Link.
        /// </summary>
        public static string RemoveExternalLink {
            get {
                return resourceManager.GetString("RemoveExternalLink");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove from Bookmarks.
        /// </summary>
        public static string RemoveFromBookmarks {
            get {
                return resourceManager.GetString("RemoveFromBookmarks");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove Restrictions on all Items.
        /// </summary>
        public static string RemoveRestrictionsOnAllItems {
            get {
                return resourceManager.GetString("RemoveRestrictionsOnAllItems");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove Share.
        /// </summary>
        public static string RemoveShare {
            get {
                return resourceManager.GetString("RemoveShare");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removing LDAP or SAML authentication for this user  will require them to reset their password.
        /// </summary>
        public static string RemovingLdapOrASamlAuthenticationForThisUserRequiresAPasswordReset {
            get {
                return resourceManager.GetString("RemovingLdapOrASamlAuthenticationForThisUserRequiresAPasswordReset");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rename.
        /// </summary>
        public static string Rename {
            get {
                return resourceManager.GetString("Rename");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rename Statement.
        /// </summary>
        public static string RenameStatement {
            get {
                return resourceManager.GetString("RenameStatement");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace.
        /// </summary>
        public static string Replace {
            get {
                return resourceManager.GetString("Replace");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replace item, or cancel upload.
        /// </summary>
        public static string ReplaceItemOrCancelUpload {
            get {
                return resourceManager.GetString("ReplaceItemOrCancelUpload");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replacement file {0} uploaded.
        /// </summary>
        public static string ReplacementFileXUploaded {
            get {
                return resourceManager.GetString("ReplacementFileXUploaded");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Replaces Selection.
        /// </summary>
        public static string ReplacesSelection {
            get {
                return resourceManager.GetString("ReplacesSelection");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report.
        /// </summary>
        public static string Report {
            get {
                return resourceManager.GetString("Report");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reporting Currency.
        /// </summary>
        public static string ReportingCurrency {
            get {
                return resourceManager.GetString("ReportingCurrency");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Request failed. Please reload the page..
        /// </summary>
        public static string RequestFailedPleaseReloadThePage {
            get {
                return resourceManager.GetString("RequestFailedPleaseReloadThePage");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Requeue count.
        /// </summary>
        public static string RequeueCount {
            get {
                return resourceManager.GetString("RequeueCount");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Required.
        /// </summary>
        public static string Required {
            get {
                return resourceManager.GetString("Required");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to * Is Required.
        /// </summary>
        public static string RequiredFieldLabel {
            get {
                return resourceManager.GetString("RequiredFieldLabel");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Required if emailing user..
        /// </summary>
        public static string RequiredIfEmailingDetailsToUser {
            get {
                return resourceManager.GetString("RequiredIfEmailingDetailsToUser");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Required if emailing using an autogenerated password..
        /// </summary>
        public static string RequiredIfUsingAnAutogeneratedPassword {
            get {
                return resourceManager.GetString("RequiredIfUsingAnAutogeneratedPassword");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Required when selecting Send invite, we are unable to continue without a valid email..
        /// </summary>
        public static string RequiredWhenSettingLicence {
            get {
                return resourceManager.GetString("RequiredWhenSettingLicence");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Required for Absolute Brackets.
        /// </summary>
        public static string REQUIRED_FOR_ABSOLUTE_BRACKETS {
            get {
                return resourceManager.GetString("REQUIRED_FOR_ABSOLUTE_BRACKETS");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Required for Custom Growth Rules.
        /// </summary>
        public static string REQUIRED_FOR_CUSTOM_GROWTH_RULES {
            get {
                return resourceManager.GetString("REQUIRED_FOR_CUSTOM_GROWTH_RULES");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Required for Fixed Amount Brackets.
        /// </summary>
        public static string REQUIRED_FOR_FIXED_AMOUNT_BRACKETS {
            get {
                return resourceManager.GetString("REQUIRED_FOR_FIXED_AMOUNT_BRACKETS");
            }
        }
    }
}
