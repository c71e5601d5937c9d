namespace Dorlavex.MultiLingual.LanguageResources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public static partial class Language {
        
        public static string Version {
            get {
                return resourceManager.GetString("Version");
            }
        }
        
        public static string VersionDate {
            get {
                return resourceManager.GetString("VersionDate");
            }
        }
        
        public static string Versions {
            get {
                return resourceManager.GetString("Versions");
            }
        }
        
        public static string Vertical {
            get {
                return resourceManager.GetString("Vertical");
            }
        }
        
        public static string View {
            get {
                return resourceManager.GetString("View");
            }
        }
        
        public static string ViewAll {
            get {
                return resourceManager.GetString("ViewAll");
            }
        }
        
        public static string ViewAndEdit {
            get {
                return resourceManager.GetString("ViewAndEdit");
            }
        }
        
        public static string ViewAndEditAll {
            get {
                return resourceManager.GetString("ViewAndEditAll");
            }
        }
        
        public static string Viewer {
            get {
                return resourceManager.GetString("Viewer");
            }
        }
        
        public static string ViewerCount {
            get {
                return resourceManager.GetString("ViewerCount");
            }
        }
        
        public static string ViewerLabelContent {
            get {
                return resourceManager.GetString("ViewerLabelContent");
            }
        }
        
        public static string ViewerProfile {
            get {
                return resourceManager.GetString("ViewerProfile");
            }
        }
        
        public static string VIEWER_LICENCE_COUNT_EXCEEDED {
            get {
                return resourceManager.GetString("VIEWER_LICENCE_COUNT_EXCEEDED");
            }
        }
        
        public static string ViewInCRMMyAgenda {
            get {
                return resourceManager.GetString("ViewInCRMMyAgenda");
            }
        }
        
        public static string ViewingAsReportingCurrency {
            get {
                return resourceManager.GetString("ViewingAsReportingCurrency");
            }
        }
        
        public static string ViewInDorlavex {
            get {
                return resourceManager.GetString("ViewInDorlavex").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        public static string ViewMatchingTransactions {
            get {
                return resourceManager.GetString("ViewMatchingTransactions");
            }
        }
        
        public static string ViewMoreInCRMMyAgenda {
            get {
                return resourceManager.GetString("ViewMoreInCRMMyAgenda");
            }
        }
        
        public static string ViewOnly {
            get {
                return resourceManager.GetString("ViewOnly");
            }
        }
        
        public static string ViewQuery {
            get {
                return resourceManager.GetString("ViewQuery");
            }
        }
        
        public static string ViewRules {
            get {
                return resourceManager.GetString("ViewRules");
            }
        }
        
        public static string Views {
            get {
                return resourceManager.GetString("Views");
            }
        }
        
        public static string ViewTransactions {
            get {
                return resourceManager.GetString("ViewTransactions");
            }
        }
        
        public static string ViewVersion {
            get {
                return resourceManager.GetString("ViewVersion");
            }
        }
        
        public static string Visible {
            get {
                return resourceManager.GetString("Visible");
            }
        }
        
        public static string Visible_Default_ {
            get {
                return resourceManager.GetString("Visible_Default_");
            }
        }
        
        public static string VisitTheResourceCenterToLearnMoreOrCheckWithYourAdministrator {
            get {
                return resourceManager.GetString("VisitTheResourceCenterToLearnMoreOrCheckWithYourAdministrator");
            }
        }
        
        public static string VisualisationsBarLine {
            get {
                return resourceManager.GetString("VisualisationsBarLine");
            }
        }
        
        public static string VisualisationsBullet {
            get {
                return resourceManager.GetString("VisualisationsBullet");
            }
        }
        
        public static string VisualisationsGauge {
            get {
                return resourceManager.GetString("VisualisationsGauge");
            }
        }
        
        public static string VisualisationsValue {
            get {
                return resourceManager.GetString("VisualisationsValue");
            }
        }
        
        public static string VisualisationsWaterfall {
            get {
                return resourceManager.GetString("VisualisationsWaterfall");
            }
        }
        
        public static string Visualise {
            get {
                return resourceManager.GetString("Visualise");
            }
        }
        
        public static string Vs {
            get {
                return resourceManager.GetString("Vs");
            }
        }
        
        public static string WantToCreateYourOwnDashboard_Q {
            get {
                return resourceManager.GetString("WantToCreateYourOwnDashboard_Q");
            }
        }
        
        public static string WarmBright {
            get {
                return resourceManager.GetString("WarmBright");
            }
        }
        
        public static string WarmNeutral {
            get {
                return resourceManager.GetString("WarmNeutral");
            }
        }
        
        public static string Warning {
            get {
                return resourceManager.GetString("Warning");
            }
        }
        
        public static string WarningRebates {
            get {
                return resourceManager.GetString("WarningRebates");
            }
        }
        
        public static string Warnings {
            get {
                return resourceManager.GetString("Warnings");
            }
        }
        
        public static string WasSuccessful {
            get {
                return resourceManager.GetString("WasSuccessful");
            }
        }
        
        public static string Waterfall {
            get {
                return resourceManager.GetString("Waterfall");
            }
        }
        
        public static string WaterfallChart {
            get {
                return resourceManager.GetString("WaterfallChart");
            }
        }
        
        public static string WaterfallChartsDoNotSupportThisMode {
            get {
                return resourceManager.GetString("WaterfallChartsDoNotSupportThisMode");
            }
        }
        
        public static string WaterfallChartsOnlySupportOneMeasure {
            get {
                return resourceManager.GetString("WaterfallChartsOnlySupportOneMeasure");
            }
        }
        
        public static string Website {
            get {
                return resourceManager.GetString("Website");
            }
        }
        
        public static string Wednesday {
            get {
                return resourceManager.GetString("Wednesday");
            }
        }
        
        public static string Week {
            get {
                return resourceManager.GetString("Week");
            }
        }
        
        public static string Weekly {
            get {
                return resourceManager.GetString("Weekly");
            }
        }
        
        public static string Welcome {
            get {
                return resourceManager.GetString("Welcome");
            }
        }
        
        public static string WePayForThisTierColon {
            get {
                return resourceManager.GetString("WePayForThisTierColon");
            }
        }
        
        public static string WeReceiveForThisTierColon {
            get {
                return resourceManager.GetString("WeReceiveForThisTierColon");
            }
        }
        
        public static string What {
            get {
                return resourceManager.GetString("What");
            }
        }
        
        public static string WhatDeterminesLocalCurrency {
            get {
                return resourceManager.GetString("WhatDeterminesLocalCurrency");
            }
        }
        
        public static string WhatsNewIn_ {
            get {
                return resourceManager.GetString("WhatsNewIn_");
            }
        }
        
        public static string When {
            get {
                return resourceManager.GetString("When");
            }
        }
        
        public static string WhenThe_OfThe__Is {
            get {
                return resourceManager.GetString("WhenThe_OfThe__Is");
            }
        }
        
        public static string WhenThisIsAStatementLevel_RowsAreExpandable {
            get {
                return resourceManager.GetString("WhenThisIsAStatementLevel_RowsAreExpandable");
            }
        }
        
        public static string WhereTheYearStarts {
            get {
                return resourceManager.GetString("WhereTheYearStarts");
            }
        }
        
        public static string WhichLine {
            get {
                return resourceManager.GetString("WhichLine");
            }
        }
        
        public static string Which_Items {
            get {
                return resourceManager.GetString("Which_Items");
            }
        }
        
        public static string Who {
            get {
                return resourceManager.GetString("Who");
            }
        }
        
        public static string WhyDidYouGiveThatRatingToday {
            get {
                return resourceManager.GetString("WhyDidYouGiveThatRatingToday");
            }
        }
        
        public static string Widget {
            get {
                return resourceManager.GetString("Widget");
            }
        }
        
        public static string WidgetAddedToDashboard {
            get {
                return resourceManager.GetString("WidgetAddedToDashboard");
            }
        }
        
        public static string WidgetAddedToPresentation {
            get {
                return resourceManager.GetString("WidgetAddedToPresentation");
            }
        }
        
        public static string WidgetBorderNone {
            get {
                return resourceManager.GetString("WidgetBorderNone");
            }
        }
        
        public static string WidgetBorderSolid {
            get {
                return resourceManager.GetString("WidgetBorderSolid");
            }
        }
        
        public static string WidgetDoesNotExist {
            get {
                return resourceManager.GetString("WidgetDoesNotExist");
            }
        }
        
        public static string WillShareWith {
            get {
                return resourceManager.GetString("WillShareWith");
            }
        }
        
        public static string WindowsAuthentication_Q {
            get {
                return resourceManager.GetString("WindowsAuthentication_Q");
            }
        }
        
        public static string WindowsEmojiShortcut {
            get {
                return resourceManager.GetString("WindowsEmojiShortcut");
            }
        }
        
        public static string With {
            get {
                return resourceManager.GetString("With");
            }
        }
        
        public static string WithEachColumn {
            get {
                return resourceManager.GetString("WithEachColumn");
            }
        }
        
        public static string WithinHundredChars {
            get {
                return resourceManager.GetString("WithinHundredChars");
            }
        }
        
        public static string WithinTwoHundredFiftyChars {
            get {
                return resourceManager.GetString("WithinTwoHundredFiftyChars");
            }
        }
        
        public static string Workbook {
            get {
                return resourceManager.GetString("Workbook");
            }
        }
        
        public static string WorkingDay {
            get {
                return resourceManager.GetString("WorkingDay");
            }
        }
        
        public static string WorkingDayCalendars {
            get {
                return resourceManager.GetString("WorkingDayCalendars");
            }
        }
        
        public static string WorkingDays {
            get {
                return resourceManager.GetString("WorkingDays");
            }
        }
        
        public static string WorkingDaysMustHaveAValueGreaterThan0 {
            get {
                return resourceManager.GetString("WorkingDaysMustHaveAValueGreaterThan0");
            }
        }
        
        public static string WorkingDays_LC {
            get {
                return resourceManager.GetString("WorkingDays_LC");
            }
        }
        
        public static string WouldYouLikeToReplaceThisItem {
            get {
                return resourceManager.GetString("WouldYouLikeToReplaceThisItem");
            }
        }
        
        public static string WriteAComment {
            get {
                return resourceManager.GetString("WriteAComment");
            }
        }
        
        public static string X509Certificate {
            get {
                return resourceManager.GetString("X509Certificate");
            }
        }
        
        public static string XAxisValues {
            get {
                return resourceManager.GetString("XAxisValues");
            }
        }
        
        public static string XLS {
            get {
                return resourceManager.GetString("XLS");
            }
        }
        
        public static string XLSX {
            get {
                return resourceManager.GetString("XLSX");
            }
        }
        
        public static string XLSXLong {
            get {
                return resourceManager.GetString("XLSXLong");
            }
        }
        
        public static string XML {
            get {
                return resourceManager.GetString("XML");
            }
        }
        
        public static string YAxisValues {
            get {
                return resourceManager.GetString("YAxisValues");
            }
        }
        
        public static string Year {
            get {
                return resourceManager.GetString("Year");
            }
        }
        
        public static string Yearly {
            get {
                return resourceManager.GetString("Yearly");
            }
        }
        
        public static string Years {
            get {
                return resourceManager.GetString("Years");
            }
        }
        
        public static string Years_lower {
            get {
                return resourceManager.GetString("Years_lower");
            }
        }
        
        public static string YearToDate {
            get {
                return resourceManager.GetString("YearToDate");
            }
        }
        
        public static string Year_lower {
            get {
                return resourceManager.GetString("Year_lower");
            }
        }
        
        public static string Yellow {
            get {
                return resourceManager.GetString("Yellow");
            }
        }
        
        public static string YellowAlert {
            get {
                return resourceManager.GetString("YellowAlert");
            }
        }
        
        public static string Yes {
            get {
                return resourceManager.GetString("Yes");
            }
        }
        
        public static string Yesterday {
            get {
                return resourceManager.GetString("Yesterday");
            }
        }
        
        public static string YouAreAboutToDeleteNRules {
            get {
                return resourceManager.GetString("YouAreAboutToDeleteNRules");
            }
        }
        
        public static string YouAreAboutToUpdateUserRestrictions {
            get {
                return resourceManager.GetString("YouAreAboutToUpdateUserRestrictions");
            }
        }
        
        public static string YouAreNoLongerTheOwnerOfThis_ {
            get {
                return resourceManager.GetString("YouAreNoLongerTheOwnerOfThis_");
            }
        }
        
        public static string YouAreNotAllowedToAccessAllOfTheseSettings {
            get {
                return resourceManager.GetString("YouAreNotAllowedToAccessAllOfTheseSettings");
            }
        }
        
        public static string YouAreNotAuthorised {
            get {
                return resourceManager.GetString("YouAreNotAuthorised");
            }
        }
        
        public static string YouAreNotAuthorisedToAccessCRM {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToAccessCRM");
            }
        }
        
        public static string YouAreNotAuthorisedToAdministerThisDefinedPeriod {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToAdministerThisDefinedPeriod");
            }
        }
        
        public static string YouAreNotAuthorisedToAdministerThisUser {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToAdministerThisUser");
            }
        }
        
        public static string YouAreNotAuthorisedToDeleteThisSourceAsItIsInternallyManaged {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToDeleteThisSourceAsItIsInternallyManaged");
            }
        }
        
        public static string YouAreNotAuthorisedToEditThisComment {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToEditThisComment");
            }
        }
        
        public static string YouAreNotAuthorisedToMakeThisRequest {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToMakeThisRequest");
            }
        }
        
        public static string YouAreNotAuthorisedToRemoveSomeAccounts {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToRemoveSomeAccounts");
            }
        }
        
        public static string YouAreNotAuthorisedToRemoveSomeActivities {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToRemoveSomeActivities");
            }
        }
        
        public static string YouAreNotAuthorisedToRemoveSomeAttachments {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToRemoveSomeAttachments");
            }
        }
        
        public static string YouAreNotAuthorisedToRemoveSomeAttendees {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToRemoveSomeAttendees");
            }
        }
        
        public static string YouAreNotAuthorisedToRemoveSomeCampaigns {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToRemoveSomeCampaigns");
            }
        }
        
        public static string YouAreNotAuthorisedToRemoveSomeContacts {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToRemoveSomeContacts");
            }
        }
        
        public static string YouAreNotAuthorisedToRemoveSomeLeads {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToRemoveSomeLeads");
            }
        }
        
        public static string YouAreNotAuthorisedToRemoveSomeTables {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToRemoveSomeTables");
            }
        }
        
        public static string YouAreNotAuthorisedToRemoveSomeTeams {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToRemoveSomeTeams");
            }
        }
        
        public static string YouAreNotAuthorisedToRemoveThisActivity {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToRemoveThisActivity");
            }
        }
        
        public static string YouAreNotAuthorisedToRemoveThisComment {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToRemoveThisComment");
            }
        }
        
        public static string YouAreNotAuthorisedToRunTheQueryAsThisUser {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToRunTheQueryAsThisUser");
            }
        }
        
        public static string YouAreNotAuthorisedToUpgradeThisSolution {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToUpgradeThisSolution");
            }
        }
        
        public static string YouAreNotAuthorisedToViewSyncItems {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToViewSyncItems");
            }
        }
        
        public static string YouAreNotAuthorisedToViewThisAccount {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToViewThisAccount");
            }
        }
        
        public static string YouAreNotAuthorisedToViewThisContact {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToViewThisContact");
            }
        }
        
        public static string YouAreNotAuthorisedToViewThisDashboard {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToViewThisDashboard");
            }
        }
        
        public static string YouAreNotAuthorisedToViewThisDatabase {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToViewThisDatabase");
            }
        }
        
        public static string YouAreNotAuthorisedToViewThisFavourite {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToViewThisFavourite");
            }
        }
        
        public static string YouAreNotAuthorisedToViewThisLead {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToViewThisLead");
            }
        }
        
        public static string YouAreNotAuthorisedToViewThisLine {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToViewThisLine");
            }
        }
        
        public static string YouAreNotAuthorisedToViewThisUser {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToViewThisUser");
            }
        }
        
        public static string YouAreNotAuthorisedToViewThisWidget {
            get {
                return resourceManager.GetString("YouAreNotAuthorisedToViewThisWidget");
            }
        }
        
        public static string YouAreRestoringAnAccount {
            get {
                return resourceManager.GetString("YouAreRestoringAnAccount");
            }
        }
        
        public static string YouAreTheNewOwnerOfThis_ {
            get {
                return resourceManager.GetString("YouAreTheNewOwnerOfThis_");
            }
        }
        
        public static string YouAreTryingToSignInWithATemplateUserAccount {
            get {
                return resourceManager.GetString("YouAreTryingToSignInWithATemplateUserAccount");
            }
        }
        
        public static string YouAreUnauthorisedToAccessRebates {
            get {
                return resourceManager.GetString("YouAreUnauthorisedToAccessRebates");
            }
        }
        
        public static string YouCanNotDeleteSyncSourcesThatContainScriptsOrViews {
            get {
                return resourceManager.GetString("YouCanNotDeleteSyncSourcesThatContainScriptsOrViews");
            }
        }
        
        public static string YouCanNotDeleteYourDefaultPeriodForADatabase {
            get {
                return resourceManager.GetString("YouCanNotDeleteYourDefaultPeriodForADatabase");
            }
        }
        
        public static string YouCannotExportToXLSWithMoreThan256Columns {
            get {
                return resourceManager.GetString("YouCannotExportToXLSWithMoreThan256Columns");
            }
        }
        
        public static string YouCannotExportToXLSXWithMoreThan16384Columns {
            get {
                return resourceManager.GetString("YouCannotExportToXLSXWithMoreThan16384Columns");
            }
        }
        
        public static string YouCannotSetYourselfToTemplateUser {
            get {
                return resourceManager.GetString("YouCannotSetYourselfToTemplateUser");
            }
        }
        
        public static string YouCannotUpdateTheUsernameOfTheLoggedInUser {
            get {
                return resourceManager.GetString("YouCannotUpdateTheUsernameOfTheLoggedInUser");
            }
        }
        
        public static string YouCannotUpgradeBetweenASolutionWithDatabasesAndOneWithout {
            get {
                return resourceManager.GetString("YouCannotUpgradeBetweenASolutionWithDatabasesAndOneWithout");
            }
        }
        
        public static string YouCanOnlyDeleteRulesWithNoPostedTransactions {
            get {
                return resourceManager.GetString("YouCanOnlyDeleteRulesWithNoPostedTransactions");
            }
        }
        
        public static string YouCantUndoThisAction {
            get {
                return resourceManager.GetString("YouCantUndoThisAction");
            }
        }
        
        public static string YouDoNotHaveAccessToSelectedDimension {
            get {
                return resourceManager.GetString("YouDoNotHaveAccessToSelectedDimension");
            }
        }
        
        public static string YouDoNotHaveAccessToSelectedStream {
            get {
                return resourceManager.GetString("YouDoNotHaveAccessToSelectedStream");
            }
        }
        
        public static string YouDoNotHaveAuthorisationToCreateUsers {
            get {
                return resourceManager.GetString("YouDoNotHaveAuthorisationToCreateUsers");
            }
        }
        
        public static string YouDoNotHavePermissionToDownloadThisTypeOfFile {
            get {
                return resourceManager.GetString("YouDoNotHavePermissionToDownloadThisTypeOfFile");
            }
        }
        
        public static string YouDoNotHavePermissionToEditAnyOfTheSelectedItems {
            get {
                return resourceManager.GetString("YouDoNotHavePermissionToEditAnyOfTheSelectedItems");
            }
        }
        
        public static string YouDoNotHavePermissionToEditOneOrMoreOfTheSelectedItems_TheseItemsWillBeSkipped {
            get {
                return resourceManager.GetString("YouDoNotHavePermissionToEditOneOrMoreOfTheSelectedItems_TheseItemsWillBeSkipped");
            }
        }
        
        public static string YouDoNotHavePermissionToEditTheSelectedItem {
            get {
                return resourceManager.GetString("YouDoNotHavePermissionToEditTheSelectedItem");
            }
        }
        
        public static string YouHaveBeenSignedOut {
            get {
                return resourceManager.GetString("YouHaveBeenSignedOut");
            }
        }
        
        public static string YouHaveBeenSignedOutYourSessionHasEndedOrYourAccountHasSignedInElsewhere {
            get {
                return resourceManager.GetString("YouHaveBeenSignedOutYourSessionHasEndedOrYourAccountHasSignedInElsewhere");
            }
        }
        
        public static string YouHaveReachedYourLimitOfEnabledUsers {
            get {
                return resourceManager.GetString("YouHaveReachedYourLimitOfEnabledUsers");
            }
        }
        
        public static string YouHaveUnsavedChanges {
            get {
                return resourceManager.GetString("YouHaveUnsavedChanges");
            }
        }
        
        public static string YouHaveUnsavedChangesAreYouSureYouWantToClose {
            get {
                return resourceManager.GetString("YouHaveUnsavedChangesAreYouSureYouWantToClose");
            }
        }
        
        public static string YouHaveUnsubscribedFromTheFavourite {
            get {
                return resourceManager.GetString("YouHaveUnsubscribedFromTheFavourite");
            }
        }
        
        public static string YouMustProvideAValidTitle {
            get {
                return resourceManager.GetString("YouMustProvideAValidTitle");
            }
        }
        
        public static string YouMustSaveYourChangesToCalculateResults {
            get {
                return resourceManager.GetString("YouMustSaveYourChangesToCalculateResults");
            }
        }
        
        public static string YouMustSaveYourChangesToViewTheNewQueryPlan {
            get {
                return resourceManager.GetString("YouMustSaveYourChangesToViewTheNewQueryPlan");
            }
        }
        
        public static string YouMustSelectAtLeastOneDimension {
            get {
                return resourceManager.GetString("YouMustSelectAtLeastOneDimension");
            }
        }
        
        public static string YouMustSelectAtLeastOnePeriodType {
            get {
                return resourceManager.GetString("YouMustSelectAtLeastOnePeriodType");
            }
        }
        
        public static string YouMustSelectAtLeastOneStream {
            get {
                return resourceManager.GetString("YouMustSelectAtLeastOneStream");
            }
        }
        
        public static string YouNeedAFinancialServicesLicenceToDownloadThisData {
            get {
                return resourceManager.GetString("YouNeedAFinancialServicesLicenceToDownloadThisData");
            }
        }
        
        public static string YouNeedToSetAGrowthComparisonPeriod {
            get {
                return resourceManager.GetString("YouNeedToSetAGrowthComparisonPeriod");
            }
        }
        
        public static string YourAccountDoesNotHaveAProfile {
            get {
                return resourceManager.GetString("YourAccountDoesNotHaveAProfile");
            }
        }
        
        public static string YourAlerts {
            get {
                return resourceManager.GetString("YourAlerts");
            }
        }
        
        public static string YourBrowserDoesNotSupportSettingAProfilePicture {
            get {
                return resourceManager.GetString("YourBrowserDoesNotSupportSettingAProfilePicture");
            }
        }
        
        public static string YourChangesMightBeOverwrittenPleaseContactYourAdmin {
            get {
                return resourceManager.GetString("YourChangesMightBeOverwrittenPleaseContactYourAdmin");
            }
        }
        
        public static string YourCurrentPasswordIsIncorrect {
            get {
                return resourceManager.GetString("YourCurrentPasswordIsIncorrect");
            }
        }
        
        public static string YourNewAndConfirmPasswordsDoNotMatch {
            get {
                return resourceManager.GetString("YourNewAndConfirmPasswordsDoNotMatch");
            }
        }
        
        public static string YourPasswordCannotBeResetPleaseContactYourAdmin {
            get {
                return resourceManager.GetString("YourPasswordCannotBeResetPleaseContactYourAdmin");
            }
        }
        
        public static string YourPasswordHasExpired {
            get {
                return resourceManager.GetString("YourPasswordHasExpired");
            }
        }
        
        public static string YourSessionHasEnded {
            get {
                return resourceManager.GetString("YourSessionHasEnded");
            }
        }
        
        public static string YouShouldNotifyYourAdministratorThatTheFileIsAvailableForThemToUse {
            get {
                return resourceManager.GetString("YouShouldNotifyYourAdministratorThatTheFileIsAvailableForThemToUse");
            }
        }
        
        public static string YouWillNoLongerReceiveASubscriptionFor {
            get {
                return resourceManager.GetString("YouWillNoLongerReceiveASubscriptionFor");
            }
        }
        
        public static string Zero {
            get {
                return resourceManager.GetString("Zero");
            }
        }
        
        public static string _0_MonthsAgo {
            get {
                return resourceManager.GetString("_0_MonthsAgo");
            }
        }
        
        public static string _0_MonthsAhead {
            get {
                return resourceManager.GetString("_0_MonthsAhead");
            }
        }
        
        public static string _Active_InactiveParentheses {
            get {
                return resourceManager.GetString("_Active_InactiveParentheses");
            }
        }
        
        public static string _At_ {
            get {
                return resourceManager.GetString("_At_");
            }
        }
        
        public static string _CannotCreateAPartnerUser {
            get {
                return resourceManager.GetString("_CannotCreateAPartnerUser");
            }
        }
        
        public static string _CantBeBothIncludedAndExcluded {
            get {
                return resourceManager.GetString("_CantBeBothIncludedAndExcluded");
            }
        }
        
        public static string _DateParentheses {
            get {
                return resourceManager.GetString("_DateParentheses");
            }
        }
        
        public static string _DatesParentheses {
            get {
                return resourceManager.GetString("_DatesParentheses");
            }
        }
        
        public static string _DayOfTheMonthAt_ {
            get {
                return resourceManager.GetString("_DayOfTheMonthAt_");
            }
        }
        
        public static string _DaysAgo {
            get {
                return resourceManager.GetString("_DaysAgo");
            }
        }
        
        public static string _DaysAhead {
            get {
                return resourceManager.GetString("_DaysAhead");
            }
        }
        
        public static string _EmailUpdated {
            get {
                return resourceManager.GetString("_EmailUpdated");
            }
        }
        
        public static string _From_ {
            get {
                return resourceManager.GetString("_From_");
            }
        }
        
        public static string _GroupParentheses {
            get {
                return resourceManager.GetString("_GroupParentheses");
            }
        }
        
        public static string _GroupsParentheses {
            get {
                return resourceManager.GetString("_GroupsParentheses");
            }
        }
        
        public static string _HasInvitedYouToThisMeeting {
            get {
                return resourceManager.GetString("_HasInvitedYouToThisMeeting");
            }
        }
        
        public static string _HasRemovedYouFromThisMeeting {
            get {
                return resourceManager.GetString("_HasRemovedYouFromThisMeeting");
            }
        }
        
        public static string _Hours {
            get {
                return resourceManager.GetString("_Hours");
            }
        }
        
        public static string _IsAReservedWord {
            get {
                return resourceManager.GetString("_IsAReservedWord");
            }
        }
        
        public static string _IsAReservedWordOrPhrase {
            get {
                return resourceManager.GetString("_IsAReservedWordOrPhrase");
            }
        }
        
        public static string _IsAStatisticalStream {
            get {
                return resourceManager.GetString("_IsAStatisticalStream");
            }
        }
        
        public static string _IsRequiredAndMustBeGreaterThan_ {
            get {
                return resourceManager.GetString("_IsRequiredAndMustBeGreaterThan_");
            }
        }
        
        public static string _LastMonth {
            get {
                return resourceManager.GetString("_LastMonth");
            }
        }
        
        public static string _MonthsAgo {
            get {
                return resourceManager.GetString("_MonthsAgo");
            }
        }
        
        public static string _MonthsAhead {
            get {
                return resourceManager.GetString("_MonthsAhead");
            }
        }
        
        public static string _MustBeBetween_And_ {
            get {
                return resourceManager.GetString("_MustBeBetween_And_");
            }
        }
        
        public static string _MustBeGreaterThan_ {
            get {
                return resourceManager.GetString("_MustBeGreaterThan_");
            }
        }
        
        public static string _NextMonth {
            get {
                return resourceManager.GetString("_NextMonth");
            }
        }
        
        public static string _OfMonth_ {
            get {
                return resourceManager.GetString("_OfMonth_");
            }
        }
        
        public static string _OfTheSelectedRulesAreProRata {
            get {
                return resourceManager.GetString("_OfTheSelectedRulesAreProRata");
            }
        }
        
        public static string _Of_ {
            get {
                return resourceManager.GetString("_Of_");
            }
        }
        
        public static string _PeriodsAgo {
            get {
                return resourceManager.GetString("_PeriodsAgo");
            }
        }
        
        public static string _PeriodsAhead {
            get {
                return resourceManager.GetString("_PeriodsAhead");
            }
        }
        
        public static string _RulesWouldHaveValidFromAfterValidTo {
            get {
                return resourceManager.GetString("_RulesWouldHaveValidFromAfterValidTo");
            }
        }
        
        public static string _RuleWouldHaveValidFromAfterValidTo {
            get {
                return resourceManager.GetString("_RuleWouldHaveValidFromAfterValidTo");
            }
        }
        
        public static string _Slash_CharactersAllowed {
            get {
                return resourceManager.GetString("_Slash_CharactersAllowed");
            }
        }
        
        public static string _ThisMonth {
            get {
                return resourceManager.GetString("_ThisMonth");
            }
        }
        
        public static string _To_ {
            get {
                return resourceManager.GetString("_To_");
            }
        }
        
        public static string _To_Brackets {
            get {
                return resourceManager.GetString("_To_Brackets");
            }
        }
        
        public static string _Users_Property_ {
            get {
                return resourceManager.GetString("_Users_Property_");
            }
        }
        
        public static string _Users_Property_Semicolon_ {
            get {
                return resourceManager.GetString("_Users_Property_Semicolon_");
            }
        }
        
        public static string _User_ {
            get {
                return resourceManager.GetString("_User_");
            }
        }
        
        public static string _verbSchedule {
            get {
                return resourceManager.GetString("_verbSchedule");
            }
        }
        
        public static string _WidgetsUpdatedToNewPeriod {
            get {
                return resourceManager.GetString("_WidgetsUpdatedToNewPeriod");
            }
        }
        
        public static string _YearsAgo {
            get {
                return resourceManager.GetString("_YearsAgo");
            }
        }
        
        public static string _YearsAhead {
            get {
                return resourceManager.GetString("_YearsAhead");
            }
        }
        
        public static string _years_ago {
            get {
                return resourceManager.GetString("_years_ago");
            }
        }
    }
}
