namespace Dorlavex.MultiLingual.LanguageResources {
    using System;
    using System.Resources;

    public static partial class Language {
        
        public static string ExclusionsCannotBeAddedUntilRebateIsSaved {
            get {
                return resourceManager.GetString("ExclusionsCannotBeAddedUntilRebateIsSaved");
            }
        }
        
        public static string ExclusionsCannotBeModifiedUntilRebateIsSaved {
            get {
                return resourceManager.GetString("ExclusionsCannotBeModifiedUntilRebateIsSaved");
            }
        }
        
        public static string ExecutingUser {
            get {
                return resourceManager.GetString("ExecutingUser");
            }
        }
        
        public static string ExpectedDateWithFormatInPlaceholder {
            get {
                return resourceManager.GetString("ExpectedDateWithFormatInPlaceholder");
            }
        }
        
        public static string ExpiredPassword {
            get {
                return resourceManager.GetString("ExpiredPassword");
            }
        }
        
        public static string ExpirePassword {
            get {
                return resourceManager.GetString("ExpirePassword");
            }
        }
        
        public static string Export {
            get {
                return resourceManager.GetString("Export");
            }
        }
        
        public static string ExportAs {
            get {
                return resourceManager.GetString("ExportAs");
            }
        }
        
        public static string ExportedByDorlavex {
            get {
                return resourceManager.GetString("ExportedByDorlavex").Replace("Dorlavex",brand.Core.Name);
            }
        }
        
        public static string ExportedBy_At_ {
            get {
                return resourceManager.GetString("ExportedBy_At_");
            }
        }
        
        public static string ExportErrorMessage {
            get {
                return resourceManager.GetString("ExportErrorMessage");
            }
        }
        
        public static string ExportFormat {
            get {
                return resourceManager.GetString("ExportFormat");
            }
        }
        
        public static string ExportParameter {
            get {
                return resourceManager.GetString("ExportParameter");
            }
        }
        
        public static string ExportParameters {
            get {
                return resourceManager.GetString("ExportParameters");
            }
        }
        
        public static string ExportPDF {
            get {
                return resourceManager.GetString("ExportPDF");
            }
        }
        
        public static string ExportSurveyStatement {
            get {
                return resourceManager.GetString("ExportSurveyStatement");
            }
        }
        
        public static string ExportTimeout {
            get {
                return resourceManager.GetString("ExportTimeout");
            }
        }
        
        public static string Expression {
            get {
                return resourceManager.GetString("Expression");
            }
        }
        
        public static string ExpressionCannotContainTheseCharacters_ {
            get {
                return resourceManager.GetString("ExpressionCannotContainTheseCharacters_");
            }
        }
        
        public static string ExpressionIsRequired {
            get {
                return resourceManager.GetString("ExpressionIsRequired");
            }
        }
        
        public static string ExtendDayEndBy {
            get {
                return resourceManager.GetString("ExtendDayEndBy");
            }
        }
        
        public static string External {
            get {
                return resourceManager.GetString("External");
            }
        }
        
        public static string EXTERNALID_MUST_CHANGE_IF_OWNERID_CHANGES {
            get {
                return resourceManager.GetString("EXTERNALID_MUST_CHANGE_IF_OWNERID_CHANGES");
            }
        }
        
        public static string ExternalLink {
            get {
                return resourceManager.GetString("ExternalLink");
            }
        }
        
        public static string ExternalLinks {
            get {
                return resourceManager.GetString("ExternalLinks");
            }
        }
        
        public static string ExternalLink_lower {
            get {
                return resourceManager.GetString("ExternalLink_lower");
            }
        }
        
        public static string ExternalURL {
            get {
                return resourceManager.GetString("ExternalURL");
            }
        }
        
        public static string EXTERNAL_LINKS_NOT_CONFIGURED {
            get {
                return resourceManager.GetString("EXTERNAL_LINKS_NOT_CONFIGURED");
            }
        }
        
        public static string Fail {
            get {
                return resourceManager.GetString("Fail");
            }
        }
        
        public static string FailCount {
            get {
                return resourceManager.GetString("FailCount");
            }
        }
        
        public static string Failed {
            get {
                return resourceManager.GetString("Failed");
            }
        }
        
        public static string FailedItems_ {
            get {
                return resourceManager.GetString("FailedItems_");
            }
        }
        
        public static string FailedLoginAttempts {
            get {
                return resourceManager.GetString("FailedLoginAttempts");
            }
        }
        
        public static string FailedToClone_Rules {
            get {
                return resourceManager.GetString("FailedToClone_Rules");
            }
        }
        
        public static string FailedToConvertTextToADesign {
            get {
                return resourceManager.GetString("FailedToConvertTextToADesign");
            }
        }
        
        public static string FailedToDeleteComment {
            get {
                return resourceManager.GetString("FailedToDeleteComment");
            }
        }
        
        public static string FailedToDeleteResults {
            get {
                return resourceManager.GetString("FailedToDeleteResults");
            }
        }
        
        public static string FailedToDelete_Rules {
            get {
                return resourceManager.GetString("FailedToDelete_Rules");
            }
        }
        
        public static string FailedToEditComment {
            get {
                return resourceManager.GetString("FailedToEditComment");
            }
        }
        
        public static string FailedToEdit_Rules {
            get {
                return resourceManager.GetString("FailedToEdit_Rules");
            }
        }
        
        public static string FailedToFetchDefinedPeriods {
            get {
                return resourceManager.GetString("FailedToFetchDefinedPeriods");
            }
        }
        
        public static string FailedToFetchSubscription {
            get {
                return resourceManager.GetString("FailedToFetchSubscription");
            }
        }
        
        public static string FailedToLoadExchangeRates {
            get {
                return resourceManager.GetString("FailedToLoadExchangeRates");
            }
        }
        
        public static string FailedToPostComment {
            get {
                return resourceManager.GetString("FailedToPostComment");
            }
        }
        
        public static string FailedToPostResults {
            get {
                return resourceManager.GetString("FailedToPostResults");
            }
        }
        
        public static string FailedToUpdateExchangeRates {
            get {
                return resourceManager.GetString("FailedToUpdateExchangeRates");
            }
        }

        public static string FAILED_INCREMENTAL_COLUMN_RESOLUTION {
            get {
                return resourceManager.GetString("FAILED_INCREMENTAL_COLUMN_RESOLUTION");
            }
        }
        
        public static string Failure {
            get {
                return resourceManager.GetString("Failure");
            }
        }
        
        public static string FailureReason {
            get {
                return resourceManager.GetString("FailureReason");
            }
        }
        
        public static string False {
            get {
                return resourceManager.GetString("False");
            }
        }
        
        public static string Favourite {
            get {
                return resourceManager.GetString("Favourite");
            }
        }
        
        public static string FavouriteDeletedSuccessfully {
            get {
                return resourceManager.GetString("FavouriteDeletedSuccessfully");
            }
        }
        
        public static string FavouriteDoesNotExist {
            get {
                return resourceManager.GetString("FavouriteDoesNotExist");
            }
        }
        
        public static string FavouriteIDNotProvided {
            get {
                return resourceManager.GetString("FavouriteIDNotProvided");
            }
        }
        
        public static string Favourites {
            get {
                return resourceManager.GetString("Favourites");
            }
        }
        
        public static string Favourites_Subscription {
            get {
                return resourceManager.GetString("Favourites_Subscription");
            }
        }
        
        public static string FavouriteTesting {
            get {
                return resourceManager.GetString("FavouriteTesting");
            }
        }
        
        public static string FavouriteTesting_LC {
            get {
                return resourceManager.GetString("FavouriteTesting_LC");
            }
        }
        
        public static string FavouriteTesting_Pending {
            get {
                return resourceManager.GetString("FavouriteTesting_Pending");
            }
        }
        
        public static string FavouriteUnsubscribeTokenIsInvalid {
            get {
                return resourceManager.GetString("FavouriteUnsubscribeTokenIsInvalid");
            }
        }
        
        public static string Favourite_IsPartOfASolution {
            get {
                return resourceManager.GetString("Favourite_IsPartOfASolution");
            }
        }
        
        public static string Fax {
            get {
                return resourceManager.GetString("Fax");
            }
        }
        
        public static string Feb {
            get {
                return resourceManager.GetString("Feb");
            }
        }
        
        public static string February {
            get {
                return resourceManager.GetString("February");
            }
        }
        
        public static string Feedback {
            get {
                return resourceManager.GetString("Feedback");
            }
        }
        
        public static string FeedbackAlert {
            get {
                return resourceManager.GetString("FeedbackAlert");
            }
        }
        
        public static string FeedbackDialogRatingLabel {
            get {
                return resourceManager.GetString("FeedbackDialogRatingLabel");
            }
        }
        
        public static string FeedbackDialogThankYou {
            get {
                return resourceManager.GetString("FeedbackDialogThankYou").Replace("Dorlavex",brand.Core.Name);
            }
        }
        
        public static string FeedbackDialogThankYouPartner {
            get {
                return resourceManager.GetString("FeedbackDialogThankYouPartner");
            }
        }
        
        public static string FeedbackDialogTopicLabel {
            get {
                return resourceManager.GetString("FeedbackDialogTopicLabel");
            }
        }
        
        public static string FeedbackDisclaimer {
            get {
                return resourceManager.GetString("FeedbackDisclaimer").Replace("Dorlavex",brand.Core.Name);
            }
        }
        
        public static string FeedbackDisclaimerPartner {
            get {
                return resourceManager.GetString("FeedbackDisclaimerPartner");
            }
        }
        
        public static string FetchMore {
            get {
                return resourceManager.GetString("FetchMore");
            }
        }
        
        public static string Field {
            get {
                return resourceManager.GetString("Field");
            }
        }
        
        public static string Field1 {
            get {
                return resourceManager.GetString("Field1");
            }
        }
        
        public static string Fields {
            get {
                return resourceManager.GetString("Fields");
            }
        }
        
        public static string FieldsOnMainTab {
            get {
                return resourceManager.GetString("FieldsOnMainTab");
            }
        }
        
        public static string FIELD_REQUIRED {
            get {
                return resourceManager.GetString("FIELD_REQUIRED");
            }
        }
        
        public static string FifteenMinutes {
            get {
                return resourceManager.GetString("FifteenMinutes");
            }
        }
        
        public static string File {
            get {
                return resourceManager.GetString("File");
            }
        }
        
        public static string FileHasHeaderRow {
            get {
                return resourceManager.GetString("FileHasHeaderRow");
            }
        }
        
        public static string FileIsNotAValidSolutionTemplate {
            get {
                return resourceManager.GetString("FileIsNotAValidSolutionTemplate");
            }
        }
        
        public static string FileMustHaveContent {
            get {
                return resourceManager.GetString("FileMustHaveContent");
            }
        }
        
        public static string Filename {
            get {
                return resourceManager.GetString("Filename");
            }
        }
        
        public static string FileNotFoundIn {
            get {
                return resourceManager.GetString("FileNotFoundIn");
            }
        }
        
        public static string FileSizeCannotBeLargerThan100MB {
            get {
                return resourceManager.GetString("FileSizeCannotBeLargerThan100MB");
            }
        }
        
        public static string FileUpload {
            get {
                return resourceManager.GetString("FileUpload");
            }
        }
        
        public static string FileUploader {
            get {
                return resourceManager.GetString("FileUploader");
            }
        }
        
        public static string Filter {
            get {
                return resourceManager.GetString("Filter");
            }
        }
        
        public static string FilterAppliedFirst {
            get {
                return resourceManager.GetString("FilterAppliedFirst");
            }
        }
        
        public static string FilterAppliedLast {
            get {
                return resourceManager.GetString("FilterAppliedLast");
            }
        }
        
        public static string FilterByCalendar {
            get {
                return resourceManager.GetString("FilterByCalendar");
            }
        }
        
        public static string FilterByKeyword {
            get {
                return resourceManager.GetString("FilterByKeyword");
            }
        }
        
        public static string Filters {
            get {
                return resourceManager.GetString("Filters");
            }
        }
        
        public static string Filter_ {
            get {
                return resourceManager.GetString("Filter_");
            }
        }
        
        public static string Finalizing {
            get {
                return resourceManager.GetString("Finalizing");
            }
        }
        
        public static string Finance {
            get {
                return resourceManager.GetString("Finance");
            }
        }
        
        public static string FinanceDatabase {
            get {
                return resourceManager.GetString("FinanceDatabase");
            }
        }
        
        public static string FinanceDatabaseLicenseRequired {
            get {
                return resourceManager.GetString("FinanceDatabaseLicenseRequired");
            }
        }
        
        public static string Financial {
            get {
                return resourceManager.GetString("Financial");
            }
        }
        
        public static string FinancialCurrencySetupDialogIntroduction {
            get {
                return resourceManager.GetString("FinancialCurrencySetupDialogIntroduction");
            }
        }
        
        public static string FinancialStatementName {
            get {
                return resourceManager.GetString("FinancialStatementName");
            }
        }
        
        public static string FinancialStatements {
            get {
                return resourceManager.GetString("FinancialStatements");
            }
        }
        
        public static string FinancialStatementsOrBudgets {
            get {
                return resourceManager.GetString("FinancialStatementsOrBudgets");
            }
        }
        
        public static string FinancialYear {
            get {
                return resourceManager.GetString("FinancialYear");
            }
        }
        
        public static string FinancialYearDialogIntroduction {
            get {
                return resourceManager.GetString("FinancialYearDialogIntroduction");
            }
        }
        
        public static string FinancialYearWarningMessage {
            get {
                return resourceManager.GetString("FinancialYearWarningMessage");
            }
        }
        
        public static string FinancialYearWarningMessageAdmin {
            get {
                return resourceManager.GetString("FinancialYearWarningMessageAdmin");
            }
        }
        
        public static string FinancialYearWithEllipsis {
            get {
                return resourceManager.GetString("FinancialYearWithEllipsis");
            }
        }
        
        public static string FindOutHow {
            get {
                return resourceManager.GetString("FindOutHow");
            }
        }
        
        public static string Finished {
            get {
                return resourceManager.GetString("Finished");
            }
        }
        
        public static string FinishedAt {
            get {
                return resourceManager.GetString("FinishedAt");
            }
        }
        
        public static string FinishEditing {
            get {
                return resourceManager.GetString("FinishEditing");
            }
        }
        
        public static string First {
            get {
                return resourceManager.GetString("First");
            }
        }
        
        public static string FirstColumnShouldBeNamedNameAndBeOfTypeText {
            get {
                return resourceManager.GetString("FirstColumnShouldBeNamedNameAndBeOfTypeText");
            }
        }
        
        public static string FirstDay {
            get {
                return resourceManager.GetString("FirstDay");
            }
        }
        
        public static string FirstDay_ {
            get {
                return resourceManager.GetString("FirstDay_");
            }
        }
        
        public static string FirstName {
            get {
                return resourceManager.GetString("FirstName");
            }
        }
        
        public static string FirstPage {
            get {
                return resourceManager.GetString("FirstPage");
            }
        }
        
        public static string FirstProperty {
            get {
                return resourceManager.GetString("FirstProperty");
            }
        }
        
        public static string FirstStreamMaxDate {
            get {
                return resourceManager.GetString("FirstStreamMaxDate");
            }
        }
        
        public static string FitToOnePage {
            get {
                return resourceManager.GetString("FitToOnePage");
            }
        }
        
        public static string FitToPageWidth {
            get {
                return resourceManager.GetString("FitToPageWidth");
            }
        }
        
        public static string FixedAmount {
            get {
                return resourceManager.GetString("FixedAmount");
            }
        }
        
        public static string FixedAmountPer_ {
            get {
                return resourceManager.GetString("FixedAmountPer_");
            }
        }
        
        public static string FixedAmountPer_PlusPercentageOf_ {
            get {
                return resourceManager.GetString("FixedAmountPer_PlusPercentageOf_");
            }
        }
        
        public static string FixedAmountPlusPercentage {
            get {
                return resourceManager.GetString("FixedAmountPlusPercentage");
            }
        }
        
        public static string FixedDates {
            get {
                return resourceManager.GetString("FixedDates");
            }
        }
        
        public static string FixedPeriod {
            get {
                return resourceManager.GetString("FixedPeriod");
            }
        }
        
        public static string FixedValue {
            get {
                return resourceManager.GetString("FixedValue");
            }
        }
        
        public static string Flex {
            get {
                return resourceManager.GetString("Flex");
            }
        }
        
        public static string Focus {
            get {
                return resourceManager.GetString("Focus");
            }
        }
        
        public static string FocusAndReset {
            get {
                return resourceManager.GetString("FocusAndReset");
            }
        }
        
        public static string Folder {
            get {
                return resourceManager.GetString("Folder");
            }
        }
        
        public static string FolderFavourites {
            get {
                return resourceManager.GetString("FolderFavourites");
            }
        }
        
        public static string Folders {
            get {
                return resourceManager.GetString("Folders");
            }
        }
        
        public static string FolderSuccessfullyUpdated {
            get {
                return resourceManager.GetString("FolderSuccessfullyUpdated");
            }
        }
        
        public static string FollowingDimensionsAreUnmapped {
            get {
                return resourceManager.GetString("FollowingDimensionsAreUnmapped");
            }
        }
        
        public static string For {
            get {
                return resourceManager.GetString("For");
            }
        }
        
        public static string ForcePasswordChange {
            get {
                return resourceManager.GetString("ForcePasswordChange");
            }
        }
        
        public static string ForceSignOut {
            get {
                return resourceManager.GetString("ForceSignOut");
            }
        }
        
        public static string ForecastResultsForFullPeriod {
            get {
                return resourceManager.GetString("ForecastResultsForFullPeriod");
            }
        }
        
        public static string ForeignCurrencyTranslationReservesAccount {
            get {
                return resourceManager.GetString("ForeignCurrencyTranslationReservesAccount");
            }
        }
        
        public static string ForFixedAmountCalculations {
            get {
                return resourceManager.GetString("ForFixedAmountCalculations");
            }
        }
        
        public static string ForgottenPassword {
            get {
                return resourceManager.GetString("ForgottenPassword");
            }
        }
        
        public static string ForgottenPassword_Q {
            get {
                return resourceManager.GetString("ForgottenPassword_Q");
            }
        }
        
        public static string Format {
            get {
                return resourceManager.GetString("Format");
            }
        }
        
        public static string FormatMeasures {
            get {
                return resourceManager.GetString("FormatMeasures");
            }
        }
        
        public static string FormatSuffix {
            get {
                return resourceManager.GetString("FormatSuffix");
            }
        }
        
        public static string Formatting {
            get {
                return resourceManager.GetString("Formatting");
            }
        }
        
        public static string FormerCommentBelow {
            get {
                return resourceManager.GetString("FormerCommentBelow");
            }
        }
        
        public static string ForOptimalPerformanceDataTypesShouldMatch {
            get {
                return resourceManager.GetString("ForOptimalPerformanceDataTypesShouldMatch");
            }
        }
        
        public static string ForPercentageCalculations {
            get {
                return resourceManager.GetString("ForPercentageCalculations");
            }
        }
        
        public static string ForTheCalculationPeriod {
            get {
                return resourceManager.GetString("ForTheCalculationPeriod");
            }
        }
        
        public static string ForTheNumberSelectedRowsAs {
            get {
                return resourceManager.GetString("ForTheNumberSelectedRowsAs");
            }
        }
        
        public static string ForTheSelectedRow {
            get {
                return resourceManager.GetString("ForTheSelectedRow");
            }
        }
        
        public static string ForTheSelectedRows {
            get {
                return resourceManager.GetString("ForTheSelectedRows");
            }
        }
        
        public static string ForTheWholePeriod {
            get {
                return resourceManager.GetString("ForTheWholePeriod");
            }
        }
        
        public static string ForThisTimeframe {
            get {
                return resourceManager.GetString("ForThisTimeframe");
            }
        }
        
        public static string ForYourUsernameAndPassword_ {
            get {
                return resourceManager.GetString("ForYourUsernameAndPassword_");
            }
        }
        
        public static string FoundNonUniqueValues {
            get {
                return resourceManager.GetString("FoundNonUniqueValues");
            }
        }
        
        public static string FourthColumnShouldBeNamedYearAndBeOfTypeInteger {
            get {
                return resourceManager.GetString("FourthColumnShouldBeNamedYearAndBeOfTypeInteger");
            }
        }
        
        public static string FreeTextMustBeEnclosedInSingleQuotes {
            get {
                return resourceManager.GetString("FreeTextMustBeEnclosedInSingleQuotes");
            }
        }
        
        public static string Freeze {
            get {
                return resourceManager.GetString("Freeze");
            }
        }
        
        public static string FreezeColumns {
            get {
                return resourceManager.GetString("FreezeColumns");
            }
        }
        
        public static string FreezeProperties {
            get {
                return resourceManager.GetString("FreezeProperties");
            }
        }
        
        public static string Frequency {
            get {
                return resourceManager.GetString("Frequency");
            }
        }
        
        public static string FreshBright {
            get {
                return resourceManager.GetString("FreshBright");
            }
        }
        
        public static string FreshNeutral {
            get {
                return resourceManager.GetString("FreshNeutral");
            }
        }
        
        public static string Friday {
            get {
                return resourceManager.GetString("Friday");
            }
        }
        
        public static string From {
            get {
                return resourceManager.GetString("From");
            }
        }
        
        public static string FromAddress {
            get {
                return resourceManager.GetString("FromAddress");
            }
        }
        
        public static string FromColon {
            get {
                return resourceManager.GetString("FromColon");
            }
        }
        
        public static string FromDate {
            get {
                return resourceManager.GetString("FromDate");
            }
        }
        
        public static string FromDate_ {
            get {
                return resourceManager.GetString("FromDate_");
            }
        }
        
        public static string FromDate___ {
            get {
                return resourceManager.GetString("FromDate___");
            }
        }
        
        public static string FromMustBeLessThanUpToForEachBracket {
            get {
                return resourceManager.GetString("FromMustBeLessThanUpToForEachBracket");
            }
        }
        
        public static string FromName {
            get {
                return resourceManager.GetString("FromName");
            }
        }
        
        public static string From_Onwards {
            get {
                return resourceManager.GetString("From_Onwards");
            }
        }
        
        public static string From_Until_ {
            get {
                return resourceManager.GetString("From_Until_");
            }
        }
        
        public static string Fuchsia {
            get {
                return resourceManager.GetString("Fuchsia");
            }
        }
        
        public static string Full {
            get {
                return resourceManager.GetString("Full");
            }
        }
        
        public static string FullCount {
            get {
                return resourceManager.GetString("FullCount");
            }
        }
        
        public static string FullView {
            get {
                return resourceManager.GetString("FullView");
            }
        }
        
        public static string FULL_LICENCE_COUNT_EXCEEDED {
            get {
                return resourceManager.GetString("FULL_LICENCE_COUNT_EXCEEDED");
            }
        }
        
        public static string Gauge {
            get {
                return resourceManager.GetString("Gauge");
            }
        }
        
        public static string GaugeDoesNotSupportThisSummaryType {
            get {
                return resourceManager.GetString("GaugeDoesNotSupportThisSummaryType");
            }
        }
        
        public static string GaugeOnlySupportsOneMeasure {
            get {
                return resourceManager.GetString("GaugeOnlySupportsOneMeasure");
            }
        }
        
        public static string GaugeOnlySupportsOneVarianceStream {
            get {
                return resourceManager.GetString("GaugeOnlySupportsOneVarianceStream");
            }
        }
        
        public static string General {
            get {
                return resourceManager.GetString("General");
            }
        }
        
        public static string Generate {
            get {
                return resourceManager.GetString("Generate");
            }
        }
        
        public static string GeneratedItem {
            get {
                return resourceManager.GetString("GeneratedItem");
            }
        }
        
        public static string Geocoding {
            get {
                return resourceManager.GetString("Geocoding");
            }
        }
        
        public static string GetExchangeRatesFrom {
            get {
                return resourceManager.GetString("GetExchangeRatesFrom");
            }
        }
        
        public static string GiveFeedback {
            get {
                return resourceManager.GetString("GiveFeedback");
            }
        }
        
        public static string GoBack {
            get {
                return resourceManager.GetString("GoBack");
            }
        }
        
        public static string GoBackAndSaveYourChangesOrDiscardYourChangesToProceed {
            get {
                return resourceManager.GetString("GoBackAndSaveYourChangesOrDiscardYourChangesToProceed");
            }
        }
        
        public static string GoodAfternoon {
            get {
                return resourceManager.GetString("GoodAfternoon");
            }
        }
        
        public static string GoodEvening {
            get {
                return resourceManager.GetString("GoodEvening");
            }
        }
        
        public static string GoodMorning {
            get {
                return resourceManager.GetString("GoodMorning");
            }
        }
        
        public static string GoogleMapsGeocodingAPIKey {
            get {
                return resourceManager.GetString("GoogleMapsGeocodingAPIKey");
            }
        }
        
        public static string GotASpareMinute {
            get {
                return resourceManager.GetString("GotASpareMinute");
            }
        }
        
        public static string GoToGeneratedItem {
            get {
                return resourceManager.GetString("GoToGeneratedItem");
            }
        }
        
        public static string GoToToday {
            get {
                return resourceManager.GetString("GoToToday");
            }
        }
        
        public static string GreaterThan {
            get {
                return resourceManager.GetString("GreaterThan");
            }
        }
        
        public static string GreaterThanOrEqual {
            get {
                return resourceManager.GetString("GreaterThanOrEqual");
            }
        }
        
        public static string GreaterThanOrEqualTo_Cap {
            get {
                return resourceManager.GetString("GreaterThanOrEqualTo_Cap");
            }
        }
        
        public static string GreaterThanOrEqualTo_CAPS {
            get {
                return resourceManager.GetString("GreaterThanOrEqualTo_CAPS");
            }
        }
        
        public static string GreaterThan_Cap {
            get {
                return resourceManager.GetString("GreaterThan_Cap");
            }
        }
        
        public static string GreaterThan_CAPS {
            get {
                return resourceManager.GetString("GreaterThan_CAPS");
            }
        }
        
        public static string Green {
            get {
                return resourceManager.GetString("Green");
            }
        }
        
        public static string GreenAlert {
            get {
                return resourceManager.GetString("GreenAlert");
            }
        }
        
        public static string Grey {
            get {
                return resourceManager.GetString("Grey");
            }
        }
        
        public static string Grid {
            get {
                return resourceManager.GetString("Grid");
            }
        }
        
        public static string Group {
            get {
                return resourceManager.GetString("Group");
            }
        }
        
        public static string GroupColon {
            get {
                return resourceManager.GetString("GroupColon");
            }
        }
        
        public static string GroupForUnallocatedItems {
            get {
                return resourceManager.GetString("GroupForUnallocatedItems");
            }
        }
        
        public static string GroupingsFor {
            get {
                return resourceManager.GetString("GroupingsFor");
            }
        }
        
        public static string Groups {
            get {
                return resourceManager.GetString("Groups");
            }
        }
        
        public static string GroupsInCommonColon {
            get {
                return resourceManager.GetString("GroupsInCommonColon");
            }
        }
        
        public static string Groups_ {
            get {
                return resourceManager.GetString("Groups_");
            }
        }
        
        public static string GROUPS_CANNOT_BE_MODIFIED_FOR_A_STATEMENT_THAT_USES_AN_EXISTING_TOP_LEVEL_DIMENSION {
            get {
                return resourceManager.GetString("GROUPS_CANNOT_BE_MODIFIED_FOR_A_STATEMENT_THAT_USES_AN_EXISTING_TOP_LEVEL_DIMENSION");
            }
        }
        
        public static string Growth {
            get {
                return resourceManager.GetString("Growth");
            }
        }
        
        public static string GROWTH_BRACKET_PERCENT_TO_LESS_THAN_PERCENT_FROM {
            get {
                return resourceManager.GetString("GROWTH_BRACKET_PERCENT_TO_LESS_THAN_PERCENT_FROM");
            }
        }
        
        public static string HalfYearly {
            get {
                return resourceManager.GetString("HalfYearly");
            }
        }
        
        public static string HasAccess {
            get {
                return resourceManager.GetString("HasAccess");
            }
        }
        
        public static string HasBuilt {
            get {
                return resourceManager.GetString("HasBuilt");
            }
        }
        
        public static string HasCancelled {
            get {
                return resourceManager.GetString("HasCancelled");
            }
        }
        
        public static string HasCompleted {
            get {
                return resourceManager.GetString("HasCompleted");
            }
        }
        
        public static string HasDefaultRestriction {
            get {
                return resourceManager.GetString("HasDefaultRestriction");
            }
        }
        
        public static string HasEncounteredAnError {
            get {
                return resourceManager.GetString("HasEncounteredAnError");
            }
        }
        
        public static string HasErrors {
            get {
                return resourceManager.GetString("HasErrors");
            }
        }
        
        public static string HasExternalLink {
            get {
                return resourceManager.GetString("HasExternalLink");
            }
        }
        
        public static string HeaderSubtitle {
            get {
                return resourceManager.GetString("HeaderSubtitle");
            }
        }
        
        public static string HeaderTitle {
            get {
                return resourceManager.GetString("HeaderTitle");
            }
        }
        
        public static string HeaderTopRight {
            get {
                return resourceManager.GetString("HeaderTopRight");
            }
        }
        
        public static string Header_FavouriteTesting {
            get {
                return resourceManager.GetString("Header_FavouriteTesting");
            }
        }
        
        public static string Heading {
            get {
                return resourceManager.GetString("Heading");
            }
        }
        
        public static string HealthCheck {
            get {
                return resourceManager.GetString("HealthCheck");
            }
        }
        
        public static string Heat {
            get {
                return resourceManager.GetString("Heat");
            }
        }
        
        public static string HeatMapType {
            get {
                return resourceManager.GetString("HeatMapType");
            }
        }
        
        public static string Help {
            get {
                return resourceManager.GetString("Help");
            }
        }
        
        public static string HelpMe {
            get {
                return resourceManager.GetString("HelpMe");
            }
        }
        
        public static string HeresYourCRMAgendaForTheNext2Days {
            get {
                return resourceManager.GetString("HeresYourCRMAgendaForTheNext2Days");
            }
        }
        
        public static string Hidden {
            get {
                return resourceManager.GetString("Hidden");
            }
        }
        
        public static string Hide {
            get {
                return resourceManager.GetString("Hide");
            }
        }
        
        public static string HideChanges {
            get {
                return resourceManager.GetString("HideChanges");
            }
        }
        
        public static string HideCode {
            get {
                return resourceManager.GetString("HideCode");
            }
        }
        
        public static string HideDetail {
            get {
                return resourceManager.GetString("HideDetail");
            }
        }
        
        public static string HideDimensions {
            get {
                return resourceManager.GetString("HideDimensions");
            }
        }
        
        public static string HideDimensionsLowerCaseD {
            get {
                return resourceManager.GetString("HideDimensionsLowerCaseD");
            }
        }
        
        public static string HideLegend {
            get {
                return resourceManager.GetString("HideLegend");
            }
        }
        
        public static string HideMappedAccounts {
            get {
                return resourceManager.GetString("HideMappedAccounts");
            }
        }
        
        public static string HideParameters {
            get {
                return resourceManager.GetString("HideParameters");
            }
        }
        
        public static string HideParametersInExport {
            get {
                return resourceManager.GetString("HideParametersInExport");
            }
        }
        
        public static string HideQuery {
            get {
                return resourceManager.GetString("HideQuery");
            }
        }
        
        public static string HideSearchBox {
            get {
                return resourceManager.GetString("HideSearchBox");
            }
        }
        
        public static string HideSplitComponents {
            get {
                return resourceManager.GetString("HideSplitComponents");
            }
        }
        
        public static string HideStatus {
            get {
                return resourceManager.GetString("HideStatus");
            }
        }
        
        public static string HideTotal {
            get {
                return resourceManager.GetString("HideTotal");
            }
        }
        
        public static string Hierarchy {
            get {
                return resourceManager.GetString("Hierarchy");
            }
        }
        
        public static string HighContrast {
            get {
                return resourceManager.GetString("HighContrast");
            }
        }
        
        public static string Higher {
            get {
                return resourceManager.GetString("Higher");
            }
        }
        
        public static string HigherIsBetter {
            get {
                return resourceManager.GetString("HigherIsBetter");
            }
        }
        
        public static string HighlightRed {
            get {
                return resourceManager.GetString("HighlightRed");
            }
        }
        
        public static string History {
            get {
                return resourceManager.GetString("History");
            }
        }
        
        public static string Hi_ {
            get {
                return resourceManager.GetString("Hi_");
            }
        }
        
        public static string Home {
            get {
                return resourceManager.GetString("Home");
            }
        }
        
        public static string HomeDashboardHasBeenSuccessfullyUnset {
            get {
                return resourceManager.GetString("HomeDashboardHasBeenSuccessfullyUnset");
            }
        }
        
        public static string Horizontal {
            get {
                return resourceManager.GetString("Horizontal");
            }
        }
        
        public static string HorizontalScroll {
            get {
                return resourceManager.GetString("HorizontalScroll");
            }
        }
        
        public static string Hour {
            get {
                return resourceManager.GetString("Hour");
            }
        }
        
        public static string Hourly {
            get {
                return resourceManager.GetString("Hourly");
            }
        }
        
        public static string Hours {
            get {
                return resourceManager.GetString("Hours");
            }
        }
        
        public static string HowWouldYouLikeToSplitThisMonthlyBudget {
            get {
                return resourceManager.GetString("HowWouldYouLikeToSplitThisMonthlyBudget");
            }
        }
        
        public static string HTML {
            get {
                return resourceManager.GetString("HTML");
            }
        }
        
        public static string Icon {
            get {
                return resourceManager.GetString("Icon");
            }
        }
    }
}
