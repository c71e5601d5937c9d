namespace Dorlavex.MultiLingual.LanguageResources {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using System.Threading;
    using Dorlavex.Branding;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [DebuggerNonUserCode()]
    [CompilerGenerated()]
    public static partial class Language {
        
        private static Brand brand;
        private static System.Resources.ResourceManager resourceManager;

        static Language() {
            brand = new ConstantBrandProvider().GetBrand();
            resourceManager = new System.Resources.ResourceManager("Dorlavex.MultiLingual.LanguageResources.Language", typeof(Language).GetTypeInfo().Assembly);
        }

        private static ConcurrentDictionary<(CultureInfo, string), IReadOnlyDictionary<string, string>> dictionaryCache = new ConcurrentDictionary<(CultureInfo, string), IReadOnlyDictionary<string, string>>();

        /// <summary>
        /// Gets every string for the current UI culture and brand, keyed by name
        /// </summary>
        public static IReadOnlyDictionary<string, string> AsDictionary() {
            return dictionaryCache.GetOrAdd((Thread.CurrentThread.CurrentUICulture, brand.Name), GenerateDictionary);
        }

        private static IReadOnlyDictionary<string, string> GenerateDictionary((CultureInfo Culture, string BrandName) e)
        {
            return resourceManager
                .GetResourceSet(CultureInfo.GetCultureInfo(2057), true, true)
                .Cast<DictionaryEntry>()
                .Select(m => m.Key.ToString())
                .ToDictionary(k => k.ToString(), k => resourceManager.GetString(k).Replace("Dorlavex", brand.Core.Name).Replace("{{brand}}", brand.Core.Name));
        }

        /// <summary>
        /// Gets the brand.
        /// </summary>
        public static string GetBrand() {
            return brand.Name;
        }

        /// <summary>
        /// Sets the brand.
        /// </summary>
        /// <param name="brandName">Name of the brand.</param>
        public static void SetBrand(string brandName) {
            brand = Brand.FromName(brandName);
        }

        public static string GetRawValue(string name) {
            return resourceManager.GetString(name);
        }

        /// <summary>
        /// Lookup a branded string value based on the supplied key
        /// </summary>
        public static string GetValueOrDefault(string name) {
            var dict = AsDictionary();

            if (!dict.ContainsKey(name)) {
                return null;
            }

            return dict[name];
        }

        public static string ABadRequestWasSent {
            get {
                return resourceManager.GetString("ABadRequestWasSent");
            }
        }
        
        public static string Above {
            get {
                return resourceManager.GetString("Above");
            }
        }
        
        public static string AboveCapitalised {
            get {
                return resourceManager.GetString("AboveCapitalised");
            }
        }
        
        public static string AboveTheGroup {
            get {
                return resourceManager.GetString("AboveTheGroup");
            }
        }
        
        public static string Absolute {
            get {
                return resourceManager.GetString("Absolute");
            }
        }
        
        public static string ABSOLUTE_BRACKET_AMOUNT_TO_LESS_THAN_AMOUNT_FROM {
            get {
                return resourceManager.GetString("ABSOLUTE_BRACKET_AMOUNT_TO_LESS_THAN_AMOUNT_FROM");
            }
        }
        
        public static string ABuildMustContainOneStream {
            get {
                return resourceManager.GetString("ABuildMustContainOneStream");
            }
        }
        
        public static string Access {
            get {
                return resourceManager.GetString("Access");
            }
        }
        
        public static string AccessRestrictedAccountTransactions {
            get {
                return resourceManager.GetString("AccessRestrictedAccountTransactions");
            }
        }
        
        public static string Account {
            get {
                return resourceManager.GetString("Account");
            }
        }
        
        public static string AccountActivitiesOnly {
            get {
                return resourceManager.GetString("AccountActivitiesOnly");
            }
        }
        
        public static string AccountCode {
            get {
                return resourceManager.GetString("AccountCode");
            }
        }
        
        public static string AccountCodes {
            get {
                return resourceManager.GetString("AccountCodes");
            }
        }
        
        public static string AccountDoesNotExist {
            get {
                return resourceManager.GetString("AccountDoesNotExist");
            }
        }
        
        public static string AccountIsLockedContactYourAdministratorToUnlockTheAccount {
            get {
                return resourceManager.GetString("AccountIsLockedContactYourAdministratorToUnlockTheAccount");
            }
        }
        
        public static string AccountIsLockedUseForgottenPassword {
            get {
                return resourceManager.GetString("AccountIsLockedUseForgottenPassword");
            }
        }
        
        public static string AccountLocked {
            get {
                return resourceManager.GetString("AccountLocked");
            }
        }
        
        public static string AccountNumberAlreadyExists {
            get {
                return resourceManager.GetString("AccountNumberAlreadyExists");
            }
        }
        
        public static string AccountRestrictions {
            get {
                return resourceManager.GetString("AccountRestrictions");
            }
        }
        
        public static string Accounts {
            get {
                return resourceManager.GetString("Accounts");
            }
        }
        
        public static string AccountsAcrossStatements {
            get {
                return resourceManager.GetString("AccountsAcrossStatements");
            }
        }
        
        public static string AccountSettings {
            get {
                return resourceManager.GetString("AccountSettings");
            }
        }
        
        public static string AccountTimeoutEmailBody {
            get {
                return resourceManager.GetString("AccountTimeoutEmailBody").Replace("{{brand}}", brand.Core.Name);
            }
        }
        
        public static string AccountURL {
            get {
                return resourceManager.GetString("AccountURL");
            }
        }
        
        public static string ACSURL {
            get {
                return resourceManager.GetString("ACSURL");
            }
        }
        
        public static string Action {
            get {
                return resourceManager.GetString("Action");
            }
        }
        
        public static string Actions {
            get {
                return resourceManager.GetString("Actions");
            }
        }
        
        public static string ACTION_NOT_AUTHORISED {
            get {
                return resourceManager.GetString("ACTION_NOT_AUTHORISED");
            }
        }
        
        public static string Activate {
            get {
                return resourceManager.GetString("Activate");
            }
        }
        
        public static string Active {
            get {
                return resourceManager.GetString("Active");
            }
        }
        
        public static string ActiveAndInactive {
            get {
                return resourceManager.GetString("ActiveAndInactive");
            }
        }
        
        public static string ActiveColon {
            get {
                return resourceManager.GetString("ActiveColon");
            }
        }
        
        public static string ActiveInThePastTwelveMonths {
            get {
                return resourceManager.GetString("ActiveInThePastTwelveMonths");
            }
        }
        
        public static string ActiveValidNonParent {
            get {
                return resourceManager.GetString("ActiveValidNonParent");
            }
        }
        
        public static string Activities {
            get {
                return resourceManager.GetString("Activities");
            }
        }
        
        public static string ActivitiesWillNotBeMarkedOverdue {
            get {
                return resourceManager.GetString("ActivitiesWillNotBeMarkedOverdue");
            }
        }
        
        public static string Activity {
            get {
                return resourceManager.GetString("Activity");
            }
        }
        
        public static string ActivityColon {
            get {
                return resourceManager.GetString("ActivityColon");
            }
        }
        
        public static string ActivityFilter {
            get {
                return resourceManager.GetString("ActivityFilter");
            }
        }
        
        public static string ActivityOwnerUpdate {
            get {
                return resourceManager.GetString("ActivityOwnerUpdate");
            }
        }
        
        public static string ActivityResolved {
            get {
                return resourceManager.GetString("ActivityResolved");
            }
        }
        
        public static string Actual {
            get {
                return resourceManager.GetString("Actual");
            }
        }
        
        public static string Actuals {
            get {
                return resourceManager.GetString("Actuals");
            }
        }
        
        public static string Adaptive {
            get {
                return resourceManager.GetString("Adaptive");
            }
        }

        public static string ADatabaseWithThisDisplayNameAlreadyExists {
            get {
                return resourceManager.GetString("ADatabaseWithThisDisplayNameAlreadyExists");
            }
        }
        
        public static string Add {
            get {
                return resourceManager.GetString("Add");
            }
        }
        
        public static string AddAndOpen {
            get {
                return resourceManager.GetString("AddAndOpen");
            }
        }
        
        public static string AddCalculatedMeasure {
            get {
                return resourceManager.GetString("AddCalculatedMeasure");
            }
        }
        
        public static string AddChartToDashboard {
            get {
                return resourceManager.GetString("AddChartToDashboard");
            }
        }
        
        public static string AddConfiguration {
            get {
                return resourceManager.GetString("AddConfiguration");
            }
        }
        
        public static string AddDatabase {
            get {
                return resourceManager.GetString("AddDatabase");
            }
        }
        
        public static string AddedWidgetToPresentation {
            get {
                return resourceManager.GetString("AddedWidgetToPresentation");
            }
        }
        
        public static string AdditionalSQL {
            get {
                return resourceManager.GetString("AdditionalSQL");
            }
        }
        
        public static string AdditionalValuesAndMeasures {
            get {
                return resourceManager.GetString("AdditionalValuesAndMeasures");
            }
        }
        
        public static string AdditionalXML {
            get {
                return resourceManager.GetString("AdditionalXML");
            }
        }
        
        public static string AddMeasure {
            get {
                return resourceManager.GetString("AddMeasure");
            }
        }
        
        public static string AddNew_ {
            get {
                return resourceManager.GetString("AddNew_");
            }
        }
        
        public static string Address {
            get {
                return resourceManager.GetString("Address");
            }
        }
        
        public static string AddsToSelection {
            get {
                return resourceManager.GetString("AddsToSelection");
            }
        }
        
        public static string AddToBookmarks {
            get {
                return resourceManager.GetString("AddToBookmarks");
            }
        }
        
        public static string AddToCalendar {
            get {
                return resourceManager.GetString("AddToCalendar");
            }
        }
        
        public static string AddToDashboard {
            get {
                return resourceManager.GetString("AddToDashboard");
            }
        }
        
        public static string AddToDashboard_LC {
            get {
                return resourceManager.GetString("AddToDashboard_LC");
            }
        }
        
        public static string AddToWhichDashboard {
            get {
                return resourceManager.GetString("AddToWhichDashboard");
            }
        }
        
        public static string AddTransformColumn {
            get {
                return resourceManager.GetString("AddTransformColumn");
            }
        }
        
        public static string AddWidgetToDashboardOrPresentation {
            get {
                return resourceManager.GetString("AddWidgetToDashboardOrPresentation");
            }
        }
        
        public static string AddYourFirstAlert {
            get {
                return resourceManager.GetString("AddYourFirstAlert");
            }
        }
        
        public static string AddYourFirstBookmark {
            get {
                return resourceManager.GetString("AddYourFirstBookmark");
            }
        }
        
        public static string Administration {
            get {
                return resourceManager.GetString("Administration");
            }
        }
        
        public static string Administrator {
            get {
                return resourceManager.GetString("Administrator");
            }
        }
        
        public static string AdministratorEmailAddress {
            get {
                return resourceManager.GetString("AdministratorEmailAddress");
            }
        }
        
        public static string Advanced {
            get {
                return resourceManager.GetString("Advanced");
            }
        }
        
        public static string AdvancedSearch {
            get {
                return resourceManager.GetString("AdvancedSearch");
            }
        }
        
        public static string AffectedUser {
            get {
                return resourceManager.GetString("AffectedUser");
            }
        }
        
        public static string After {
            get {
                return resourceManager.GetString("After");
            }
        }
        
        public static string AfterCalculation {
            get {
                return resourceManager.GetString("AfterCalculation");
            }
        }
        
        public static string AfterSyncOfAllSelectedSources {
            get {
                return resourceManager.GetString("AfterSyncOfAllSelectedSources");
            }
        }
        
        public static string AfterSyncOfAnySourceUsedInMappings {
            get {
                return resourceManager.GetString("AfterSyncOfAnySourceUsedInMappings");
            }
        }
        
        public static string AfterSyncOfAnySourceUsedInThisDesign {
            get {
                return resourceManager.GetString("AfterSyncOfAnySourceUsedInThisDesign");
            }
        }
        
        public static string AJAXError {
            get {
                return resourceManager.GetString("AJAXError");
            }
        }
        
        public static string Alert {
            get {
                return resourceManager.GetString("Alert");
            }
        }
        
        public static string Alerts {
            get {
                return resourceManager.GetString("Alerts");
            }
        }
        
        public static string All {
            get {
                return resourceManager.GetString("All");
            }
        }
        
        public static string AllActive {
            get {
                return resourceManager.GetString("AllActive");
            }
        }
        
        public static string AllCollapsed {
            get {
                return resourceManager.GetString("AllCollapsed");
            }
        }
        
        public static string AllColumns {
            get {
                return resourceManager.GetString("AllColumns");
            }
        }
        
        public static string AllDatabases {
            get {
                return resourceManager.GetString("AllDatabases");
            }
        }
        
        public static string AllDay {
            get {
                return resourceManager.GetString("AllDay");
            }
        }
        
        public static string AllExpanded {
            get {
                return resourceManager.GetString("AllExpanded");
            }
        }
        
        public static string AllFolders {
            get {
                return resourceManager.GetString("AllFolders");
            }
        }
        
        public static string AllInactive {
            get {
                return resourceManager.GetString("AllInactive");
            }
        }
        
        public static string AllMeasureAndVarianceColumns {
            get {
                return resourceManager.GetString("AllMeasureAndVarianceColumns");
            }
        }
        
        public static string AllOf {
            get {
                return resourceManager.GetString("AllOf");
            }
        }
        
        public static string Allow {
            get {
                return resourceManager.GetString("Allow");
            }
        }
        
        public static string Allowed {
            get {
                return resourceManager.GetString("Allowed");
            }
        }
        
        public static string AllowFileUpload {
            get {
                return resourceManager.GetString("AllowFileUpload");
            }
        }
        
        public static string AllowNegativeNumbers {
            get {
                return resourceManager.GetString("AllowNegativeNumbers");
            }
        }
        
        public static string AllowNonZeroScale {
            get {
                return resourceManager.GetString("AllowNonZeroScale");
            }
        }
        
        public static string AllowPosts {
            get {
                return resourceManager.GetString("AllowPosts");
            }
        }
        
        public static string AllowPostsToThisFolder {
            get {
                return resourceManager.GetString("AllowPostsToThisFolder");
            }
        }
        
        public static string AllowPrivilegeEscalationViaProfiles {
            get {
                return resourceManager.GetString("AllowPrivilegeEscalationViaProfiles");
            }
        }
        
        public static string AllProjects {
            get {
                return resourceManager.GetString("AllProjects");
            }
        }
        
        public static string AllRestrictionsDeleted {
            get {
                return resourceManager.GetString("AllRestrictionsDeleted");
            }
        }
        
        public static string AllRows {
            get {
                return resourceManager.GetString("AllRows");
            }
        }
        
        public static string AllRowsExceptCalculations {
            get {
                return resourceManager.GetString("AllRowsExceptCalculations");
            }
        }
        
        public static string AllSheetsFailedInProcessing {
            get {
                return resourceManager.GetString("AllSheetsFailedInProcessing");
            }
        }
        
        public static string AllSources {
            get {
                return resourceManager.GetString("AllSources");
            }
        }
        
        public static string AllTheSameColour {
            get {
                return resourceManager.GetString("AllTheSameColour");
            }
        }
        
        public static string AllTime {
            get {
                return resourceManager.GetString("AllTime");
            }
        }
        
        public static string AllUsers {
            get {
                return resourceManager.GetString("AllUsers");
            }
        }
        
        public static string AlreadyBuilding {
            get {
                return resourceManager.GetString("AlreadyBuilding");
            }
        }
        
        public static string AlternateBracket {
            get {
                return resourceManager.GetString("AlternateBracket");
            }
        }
        
        public static string AlternativelyConsiderChangingThePropertyDataTypeTo_ {
            get {
                return resourceManager.GetString("AlternativelyConsiderChangingThePropertyDataTypeTo_");
            }
        }
        
        public static string AlterValidationPeriod {
            get {
                return resourceManager.GetString("AlterValidationPeriod");
            }
        }
        
        public static string Always {
            get {
                return resourceManager.GetString("Always");
            }
        }
        
        public static string Amount {
            get {
                return resourceManager.GetString("Amount");
            }
        }
        
        public static string AmountFrom {
            get {
                return resourceManager.GetString("AmountFrom");
            }
        }
        
        public static string AmountMustBeBetween_And_ {
            get {
                return resourceManager.GetString("AmountMustBeBetween_And_");
            }
        }
        
        public static string AmountPer {
            get {
                return resourceManager.GetString("AmountPer");
            }
        }
        
        public static string AmountPerAndPercentageOfBracketsAre {
            get {
                return resourceManager.GetString("AmountPerAndPercentageOfBracketsAre");
            }
        }
        
        public static string AmountsPer {
            get {
                return resourceManager.GetString("AmountsPer");
            }
        }
        
        public static string AmountsPerParentheses {
            get {
                return resourceManager.GetString("AmountsPerParentheses");
            }
        }
        
        public static string AmountTo {
            get {
                return resourceManager.GetString("AmountTo");
            }
        }
        
        public static string Analyse {
            get {
                return resourceManager.GetString("Analyse");
            }
        }
        
        public static string AnalyseBy {
            get {
                return resourceManager.GetString("AnalyseBy");
            }
        }
        
        public static string AnalyseWidgets {
            get {
                return resourceManager.GetString("AnalyseWidgets");
            }
        }
        
        public static string Analytics {
            get {
                return resourceManager.GetString("Analytics");
            }
        }
        
        public static string AnalyticsAndDashboards {
            get {
                return resourceManager.GetString("AnalyticsAndDashboards");
            }
        }
        
        public static string AnAverage {
            get {
                return resourceManager.GetString("AnAverage");
            }
        }
        
        public static string And {
            get {
                return resourceManager.GetString("And");
            }
        }
        
        public static string AndAllTheirChildRules {
            get {
                return resourceManager.GetString("AndAllTheirChildRules");
            }
        }
        
        public static string AndDoNotMatchAnyOf {
            get {
                return resourceManager.GetString("AndDoNotMatchAnyOf");
            }
        }
        
        public static string AndDoNotMatchAnyOfColon {
            get {
                return resourceManager.GetString("AndDoNotMatchAnyOfColon");
            }
        }
        
        public static string AndExcludingAnyOf {
            get {
                return resourceManager.GetString("AndExcludingAnyOf");
            }
        }
        
        public static string AndExcludingAnyOfColon {
            get {
                return resourceManager.GetString("AndExcludingAnyOfColon");
            }
        }
        
        public static string AndLC {
            get {
                return resourceManager.GetString("AndLC");
            }
        }
        
        public static string AndPeriodsWithFormat {
            get {
                return resourceManager.GetString("AndPeriodsWithFormat");
            }
        }
        
        public static string And_lower {
            get {
                return resourceManager.GetString("And_lower");
            }
        }
        
        public static string AnErrorHasOccurred {
            get {
                return resourceManager.GetString("AnErrorHasOccurred");
            }
        }
        
        public static string AnErrorHasOccurredCalculatingThisRebate {
            get {
                return resourceManager.GetString("AnErrorHasOccurredCalculatingThisRebate");
            }
        }
        
        public static string AnErrorHasOccurredCopyingProfile {
            get {
                return resourceManager.GetString("AnErrorHasOccurredCopyingProfile");
            }
        }
        
        public static string AnErrorHasOccurredEmailHasNotBeenSent {
            get {
                return resourceManager.GetString("AnErrorHasOccurredEmailHasNotBeenSent");
            }
        }
        
        public static string AnErrorHasOccurredPleaseTryAgain {
            get {
                return resourceManager.GetString("AnErrorHasOccurredPleaseTryAgain");
            }
        }
        
        public static string AnErrorHasOccurredWhenQueryingTheData {
            get {
                return resourceManager.GetString("AnErrorHasOccurredWhenQueryingTheData");
            }
        }
        
        public static string AnErrorHasOccurredWhileSavingThisComment {
            get {
                return resourceManager.GetString("AnErrorHasOccurredWhileSavingThisComment");
            }
        }
        
        public static string AnErrorOccurredWhenAttemptingToSetTheDefaultViewPleaseTryAgain {
            get {
                return resourceManager.GetString("AnErrorOccurredWhenAttemptingToSetTheDefaultViewPleaseTryAgain");
            }
        }
        
        public static string AnErrorOccurredWhileSavingGroupings {
            get {
                return resourceManager.GetString("AnErrorOccurredWhileSavingGroupings");
            }
        }
        
        public static string ANewSyncItem {
            get {
                return resourceManager.GetString("ANewSyncItem");
            }
        }
        
        public static string AnExistingBracketCoversAllRanges {
            get {
                return resourceManager.GetString("AnExistingBracketCoversAllRanges");
            }
        }
        
        public static string AnExportForThisDatabaseWithTheSameStreamAndDimensionAlreadyExists {
            get {
                return resourceManager.GetString("AnExportForThisDatabaseWithTheSameStreamAndDimensionAlreadyExists");
            }
        }
        
        public static string Annually {
            get {
                return resourceManager.GetString("Annually");
            }
        }
        
        public static string AnUnexpectedErrorHasOccurred {
            get {
                return resourceManager.GetString("AnUnexpectedErrorHasOccurred");
            }
        }
        
        public static string AnyExistingRebatesOfTheNewlyDisabledRebateTypeWillBeSetToInactiveContinue_Q {
            get {
                return resourceManager.GetString("AnyExistingRebatesOfTheNewlyDisabledRebateTypeWillBeSetToInactiveContinue_Q");
            }
        }
        
        public static string AnySecretOrPrivateParametersWillNotHaveTheirValuesExported {
            get {
                return resourceManager.GetString("AnySecretOrPrivateParametersWillNotHaveTheirValuesExported");
            }
        }
        
        public static string AnySecretOrPrivateParametersWillNotHaveTheirValuesImported {
            get {
                return resourceManager.GetString("AnySecretOrPrivateParametersWillNotHaveTheirValuesImported");
            }
        }
        
        public static string AnySecretParametersWillNotHaveTheirValuesExported {
            get {
                return resourceManager.GetString("AnySecretParametersWillNotHaveTheirValuesExported");
            }
        }
        
        public static string AnySecretParametersWillNotHaveTheirValuesImported {
            get {
                return resourceManager.GetString("AnySecretParametersWillNotHaveTheirValuesImported");
            }
        }
        
        public static string AnythingInDorlavexUsingThePreviousFileWillNowUseThisFileInstead {
            get {
                return resourceManager.GetString("AnythingInDorlavexUsingThePreviousFileWillNowUseThisFileInstead").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        public static string AnyUsersWithTheseProfilesWillBeGivenAnEmptyProfile {
            get {
                return resourceManager.GetString("AnyUsersWithTheseProfilesWillBeGivenAnEmptyProfile");
            }
        }
        
        public static string AnyValue {
            get {
                return resourceManager.GetString("AnyValue");
            }
        }
        
        public static string AN_ERROR_OCCURRED {
            get {
                return resourceManager.GetString("AN_ERROR_OCCURRED");
            }
        }
        
        public static string AN_ERROR_OCCURRED_VALIDATING_CYCLIC_DEPENDENCIES {
            get {
                return resourceManager.GetString("AN_ERROR_OCCURRED_VALIDATING_CYCLIC_DEPENDENCIES");
            }
        }
        
        public static string APartnerUserAlreadyExists {
            get {
                return resourceManager.GetString("APartnerUserAlreadyExists");
            }
        }
        
        public static string APasswordResetEmailHasBeenSentForTheUserIfItExists {
            get {
                return resourceManager.GetString("APasswordResetEmailHasBeenSentForTheUserIfItExists");
            }
        }
        
        public static string APeriodColumn {
            get {
                return resourceManager.GetString("APeriodColumn");
            }
        }
        
        public static string APersonalSourceMustRetainItsOriginalOwner {
            get {
                return resourceManager.GetString("APersonalSourceMustRetainItsOriginalOwner");
            }
        }
        
        public static string APIv1 {
            get {
                return resourceManager.GetString("APIv1");
            }
        }
        
        public static string APIv2 {
            get {
                return resourceManager.GetString("APIv2");
            }
        }
        
        public static string AppendToAbove {
            get {
                return resourceManager.GetString("AppendToAbove");
            }
        }
        
        public static string ApplicationErrorLineIndexNoIDOrDashboardIDProvided {
            get {
                return resourceManager.GetString("ApplicationErrorLineIndexNoIDOrDashboardIDProvided");
            }
        }
        
        public static string ApplicationURL {
            get {
                return resourceManager.GetString("ApplicationURL");
            }
        }
        
        public static string ApplicationURLIsNotConfigured {
            get {
                return resourceManager.GetString("ApplicationURLIsNotConfigured");
            }
        }
        
        public static string Apply {
            get {
                return resourceManager.GetString("Apply");
            }
        }
        
        public static string ApplyChanges {
            get {
                return resourceManager.GetString("ApplyChanges");
            }
        }
        
        public static string ApplyCustomPeriod {
            get {
                return resourceManager.GetString("ApplyCustomPeriod");
            }
        }
        
        public static string Apr {
            get {
                return resourceManager.GetString("Apr");
            }
        }
        
        public static string April {
            get {
                return resourceManager.GetString("April");
            }
        }
        
        public static string Area {
            get {
                return resourceManager.GetString("Area");
            }
        }
        
        public static string ARestrictionMustContainAtLeastOneDimension {
            get {
                return resourceManager.GetString("ARestrictionMustContainAtLeastOneDimension");
            }
        }
        
        public static string ARestrictionMustContainAtLeastOneMeasure {
            get {
                return resourceManager.GetString("ARestrictionMustContainAtLeastOneMeasure");
            }
        }
        
        public static string ARestrictionMustContainAtLeastOneStream {
            get {
                return resourceManager.GetString("ARestrictionMustContainAtLeastOneStream");
            }
        }
        
        public static string ARetrospectiveRebateWithACappedValueCanCauseIncorrectResultsContinue {
            get {
                return resourceManager.GetString("ARetrospectiveRebateWithACappedValueCanCauseIncorrectResultsContinue");
            }
        }
        
        public static string AreYouSureYouWantAMaximumValueOnThisRebate {
            get {
                return resourceManager.GetString("AreYouSureYouWantAMaximumValueOnThisRebate");
            }
        }
        
        public static string AreYouSureYouWantToCleanUpYourBuildEnirvonment {
            get {
                return resourceManager.GetString("AreYouSureYouWantToCleanUpYourBuildEnirvonment");
            }
        }
        
        public static string AreYouSureYouWantToCloneNRules {
            get {
                return resourceManager.GetString("AreYouSureYouWantToCloneNRules");
            }
        }
        
        public static string AreYouSureYouWantToCloneThisItem {
            get {
                return resourceManager.GetString("AreYouSureYouWantToCloneThisItem");
            }
        }
        
        public static string AreYouSureYouWantToConvertThisDatabase_Q {
            get {
                return resourceManager.GetString("AreYouSureYouWantToConvertThisDatabase_Q");
            }
        }
        
        public static string AreYouSureYouWantToDeleteAllPostedResultsForTheProject {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteAllPostedResultsForTheProject");
            }
        }
        
        public static string AreYouSureYouWantToDeleteAllPostedResultsForThisRebate {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteAllPostedResultsForThisRebate");
            }
        }
        
        public static string AreYouSureYouWantToDeleteAllUnpostedResultsForTheProject {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteAllUnpostedResultsForTheProject");
            }
        }
        
        public static string AreYouSureYouWantToDeleteAllUnpostedResultsForThisRebate {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteAllUnpostedResultsForThisRebate");
            }
        }
        
        public static string AreYouSureYouWantToDeleteNRestrictions {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteNRestrictions");
            }
        }
        
        public static string AreYouSureYouWantToDeleteTheseBrackets {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteTheseBrackets");
            }
        }
        
        public static string AreYouSureYouWantToDeleteTheseResults {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteTheseResults");
            }
        }
        
        public static string AreYouSureYouWantToDeleteTheseRows {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteTheseRows");
            }
        }
        
        public static string AreYouSureYouWantToDeleteThisBracket {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteThisBracket");
            }
        }
        
        public static string AreYouSureYouWantToDeleteThisComment {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteThisComment");
            }
        }
        
        public static string AreYouSureYouWantToDeleteThisDataItem {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteThisDataItem");
            }
        }
        
        public static string AreYouSureYouWantToDeleteThisDefinedPeriod_Q {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteThisDefinedPeriod_Q");
            }
        }
        
        public static string AreYouSureYouWantToDeleteThisGroup {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteThisGroup");
            }
        }
        
        public static string AreYouSureYouWantToDeleteThisProject {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteThisProject");
            }
        }
        
        public static string AreYouSureYouWantToDeleteThisRebate {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteThisRebate");
            }
        }
        
        public static string AreYouSureYouWantToDeleteThisRestriction {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteThisRestriction");
            }
        }
        
        public static string AreYouSureYouWantToDeleteThisResult {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteThisResult");
            }
        }
        
        public static string AreYouSureYouWantToDeleteThisRow {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteThisRow");
            }
        }
        
        public static string AreYouSureYouWantToDeleteThisSeasonalCalendar {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteThisSeasonalCalendar");
            }
        }
        
        public static string AreYouSureYouWantToDeleteThisStream_Q {
            get {
                return resourceManager.GetString("AreYouSureYouWantToDeleteThisStream_Q");
            }
        }
        
        public static string AreYouSureYouWantToOverwriteTheseParameters {
            get {
                return resourceManager.GetString("AreYouSureYouWantToOverwriteTheseParameters");
            }
        }
        
        public static string AreYouSureYouWantToOverwriteThisParameter {
            get {
                return resourceManager.GetString("AreYouSureYouWantToOverwriteThisParameter");
            }
        }
        
        public static string AreYouSureYouWantToPostTheseResults {
            get {
                return resourceManager.GetString("AreYouSureYouWantToPostTheseResults");
            }
        }
        
        public static string AreYouSureYouWantToPostThisResult {
            get {
                return resourceManager.GetString("AreYouSureYouWantToPostThisResult");
            }
        }
        
        public static string AreYouSureYouWantToProceed {
            get {
                return resourceManager.GetString("AreYouSureYouWantToProceed");
            }
        }
        
        public static string AreYouSureYouWantToPurgeAllLogs {
            get {
                return resourceManager.GetString("AreYouSureYouWantToPurgeAllLogs");
            }
        }
        
        public static string AreYouSureYouWantToPurgeData {
            get {
                return resourceManager.GetString("AreYouSureYouWantToPurgeData");
            }
        }
        
        public static string AreYouSureYouWantToPurgeMetadataAndData {
            get {
                return resourceManager.GetString("AreYouSureYouWantToPurgeMetadataAndData");
            }
        }
        
        public static string AreYouSureYouWantToPurgeTheseResults {
            get {
                return resourceManager.GetString("AreYouSureYouWantToPurgeTheseResults");
            }
        }
        
        public static string AreYouSureYouWantToRemoveAllErrorsFromTheLog_Q {
            get {
                return resourceManager.GetString("AreYouSureYouWantToRemoveAllErrorsFromTheLog_Q");
            }
        }
        
        public static string AreYouSureYouWantToRemoveAllItems_Q {
            get {
                return resourceManager.GetString("AreYouSureYouWantToRemoveAllItems_Q");
            }
        }
        
        public static string AreYouSureYouWantToRemoveExternalLinksFromAllDashboards {
            get {
                return resourceManager.GetString("AreYouSureYouWantToRemoveExternalLinksFromAllDashboards");
            }
        }
    }
}
