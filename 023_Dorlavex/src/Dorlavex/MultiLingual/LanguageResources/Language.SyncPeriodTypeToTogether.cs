/*
 * Exposes one range of localized interface strings as static, read-only properties of the Language
 * class. Each getter passes a fixed key literal to the class's resourceManager field and returns
 * what GetString gives back. Nothing in this range stores state or calls another member, so the
 * properties can be read in any order and from any caller without setup beyond the fields they
 * read. Only ThisEmailWasSentByDorlavexCRM does more than a plain lookup, because it also reads
 * brand.Core.Name and edits the returned text.
 */
namespace Dorlavex.MultiLingual.LanguageResources {
    public static partial class Language {
        /// <summary>
        /// The string literal passed to GetString, not the property name, decides which resource
        /// entry is read. Renaming the property keeps the same text. Editing the literal needs a
        /// matching entry in the resource data, or the lookup finds nothing. In every getter here
        /// the literal is spelled exactly like the property name, which keeps that pairing easy to
        /// check.
        /// </summary>
        public static string SyncPeriodTypeHelpInfo {
            get {
                // A new lookup runs on every read, and nothing is cached in this class. A caller
                // that reads this inside a loop repeats the lookup on each pass. Whatever
                // GetString returns, including for a missing key, is handed straight to the
                // caller, and no fallback text is supplied here.
                return resourceManager.GetString("SyncPeriodTypeHelpInfo");
            }
        }

        /// <summary>
        /// SyncScript and SyncScripts are two independent keys. No count is examined by either
        /// getter, so the caller chooses which form to read. Changing the wording of one leaves the
        /// other unchanged.
        /// </summary>
        public static string SyncScript {
            get {
                return resourceManager.GetString("SyncScript");
            }
        }

        public static string SyncScriptHadNoHistory {
            get {
                return resourceManager.GetString("SyncScriptHadNoHistory");
            }
        }

        public static string SyncScripts {
            get {
                return resourceManager.GetString("SyncScripts");
            }
        }

        /// <summary>
        /// SyncScriptSqlDidNotMatchLatestHistory has a parallel key for views,
        /// SyncViewSqlDidNotMatchLatestHistory, and SyncScriptHadNoHistory pairs with
        /// SyncViewHadNoHistory in the same way. Each reads its own entry, so a wording change
        /// meant for both must be made in both entries.
        /// </summary>
        public static string SyncScriptSqlDidNotMatchLatestHistory {
            get {
                return resourceManager.GetString("SyncScriptSqlDidNotMatchLatestHistory");
            }
        }

        public static string SyncSessions {
            get {
                return resourceManager.GetString("SyncSessions");
            }
        }

        public static string SyncSource {
            get {
                return resourceManager.GetString("SyncSource");
            }
        }

        public static string SyncSourceIsRequired {
            get {
                return resourceManager.GetString("SyncSourceIsRequired");
            }
        }

        public static string SyncSources {
            get {
                return resourceManager.GetString("SyncSources");
            }
        }

        /// <summary>
        /// SyncSources_LC is looked up under its own key, separate from SyncSources. Neither text
        /// is derived from the other in code, so the two entries can drift apart if only one is
        /// edited.
        /// </summary>
        public static string SyncSources_LC {
            get {
                return resourceManager.GetString("SyncSources_LC");
            }
        }

        public static string SyncType {
            get {
                return resourceManager.GetString("SyncType");
            }
        }

        public static string SyncViewHadNoHistory {
            get {
                return resourceManager.GetString("SyncViewHadNoHistory");
            }
        }

        public static string SyncViewSqlDidNotMatchLatestHistory {
            get {
                return resourceManager.GetString("SyncViewSqlDidNotMatchLatestHistory");
            }
        }

        public static string Sync_DB {
            get {
                return resourceManager.GetString("Sync_DB");
            }
        }

        public static string Synonyms {
            get {
                return resourceManager.GetString("Synonyms");
            }
        }

        /// <summary>
        /// Inside Language, the simple name System binds to this property before the System
        /// namespace, because member lookup in the class comes before namespace lookup. Code added
        /// to this class must write global::System to reach the namespace.
        /// </summary>
        public static string System {
            get {
                return resourceManager.GetString("System");
            }
        }

        public static string SystemProfilesCannotBeEdited {
            get {
                return resourceManager.GetString("SystemProfilesCannotBeEdited");
            }
        }

        /// <summary>
        /// SystemProfilesCannotBeUpdatedOrDeleted and SYSTEM_PROFILES_CANNOT_BE_UPDATED_OR_DELETED
        /// read two different keys. The code gives no link between them, so each entry is
        /// maintained on its own, and a caller gets whichever wording belongs to the property it
        /// names.
        /// </summary>
        public static string SystemProfilesCannotBeUpdatedOrDeleted {
            get {
                return resourceManager.GetString("SystemProfilesCannotBeUpdatedOrDeleted");
            }
        }

        public static string SystemSetting {
            get {
                return resourceManager.GetString("SystemSetting");
            }
        }

        public static string SystemSettings {
            get {
                return resourceManager.GetString("SystemSettings");
            }
        }

        /// <summary>
        /// The upper-case literal must match its resource entry character for character,
        /// underscores included. This getter follows the same plain lookup as the mixed-case
        /// properties around it and applies no case conversion.
        /// </summary>
        public static string SYSTEM_PROFILES_CANNOT_BE_UPDATED_OR_DELETED {
            get {
                return resourceManager.GetString("SYSTEM_PROFILES_CANNOT_BE_UPDATED_OR_DELETED");
            }
        }

        public static string Table {
            get {
                return resourceManager.GetString("Table");
            }
        }

        public static string TableName {
            get {
                return resourceManager.GetString("TableName");
            }
        }

        public static string TableNoColumns_E {
            get {
                return resourceManager.GetString("TableNoColumns_E");
            }
        }

        public static string TableOfRows {
            get {
                return resourceManager.GetString("TableOfRows");
            }
        }

        public static string Tables {
            get {
                return resourceManager.GetString("Tables");
            }
        }

        public static string TabOfFields {
            get {
                return resourceManager.GetString("TabOfFields");
            }
        }

        public static string TakeMeHome {
            get {
                return resourceManager.GetString("TakeMeHome");
            }
        }

        public static string Target {
            get {
                return resourceManager.GetString("Target");
            }
        }

        /// <summary>
        /// TargetPercentage returns label text only. No percentage is calculated or formatted here,
        /// and any number shown beside the label comes from the caller.
        /// </summary>
        public static string TargetPercentage {
            get {
                return resourceManager.GetString("TargetPercentage");
            }
        }

        public static string TARGET_PROPERTY_MAPPED_MORE_THAN_ONCE {
            get {
                return resourceManager.GetString("TARGET_PROPERTY_MAPPED_MORE_THAN_ONCE");
            }
        }

        public static string TARGET_SOURCE_AND_ITEM_ERROR {
            get {
                return resourceManager.GetString("TARGET_SOURCE_AND_ITEM_ERROR");
            }
        }

        /// <summary>
        /// Within Language, the simple name Task resolves to this string property, ahead of any
        /// Task type brought in by a using directive. Code inside this class that needs the type
        /// has to qualify it fully.
        /// </summary>
        public static string Task {
            get {
                return resourceManager.GetString("Task");
            }
        }

        public static string TaskCount {
            get {
                return resourceManager.GetString("TaskCount");
            }
        }

        public static string Team {
            get {
                return resourceManager.GetString("Team");
            }
        }

        /// <summary>
        /// Team and Teams are separate keys. The singular or plural form is chosen by which
        /// property the caller reads, never by a count.
        /// </summary>
        public static string Teams {
            get {
                return resourceManager.GetString("Teams");
            }
        }

        public static string Template {
            get {
                return resourceManager.GetString("Template");
            }
        }

        public static string TemplateIsInvalidOrCorrupt {
            get {
                return resourceManager.GetString("TemplateIsInvalidOrCorrupt");
            }
        }

        public static string TemplateItemsCannotUsePersonalSources {
            get {
                return resourceManager.GetString("TemplateItemsCannotUsePersonalSources");
            }
        }

        public static string TemplateUser {
            get {
                return resourceManager.GetString("TemplateUser");
            }
        }

        public static string TemplateUserCannotHavePartnerLicence {
            get {
                return resourceManager.GetString("TemplateUserCannotHavePartnerLicence");
            }
        }

        public static string Territory {
            get {
                return resourceManager.GetString("Territory");
            }
        }

        public static string Test {
            get {
                return resourceManager.GetString("Test");
            }
        }

        public static string TestNow {
            get {
                return resourceManager.GetString("TestNow");
            }
        }

        public static string Text {
            get {
                return resourceManager.GetString("Text");
            }
        }

        public static string TextArea {
            get {
                return resourceManager.GetString("TextArea");
            }
        }

        public static string TextFile {
            get {
                return resourceManager.GetString("TextFile");
            }
        }

        public static string TextWidget {
            get {
                return resourceManager.GetString("TextWidget");
            }
        }

        /// <summary>
        /// The looked-up text is returned without HTML encoding or escaping, as in every getter of
        /// this class. Any encoding the output needs happens at the point where the caller writes
        /// the string out.
        /// </summary>
        public static string TextWidgets_EnableHTMLContent {
            get {
                return resourceManager.GetString("TextWidgets_EnableHTMLContent");
            }
        }

        public static string ThatMatch_ {
            get {
                return resourceManager.GetString("ThatMatch_");
            }
        }

        public static string ThatSpreadsheetIsEmpty {
            get {
                return resourceManager.GetString("ThatSpreadsheetIsEmpty");
            }
        }

        public static string TheAccountDoesNotExist {
            get {
                return resourceManager.GetString("TheAccountDoesNotExist");
            }
        }

        public static string TheAccountHasBeenSaved {
            get {
                return resourceManager.GetString("TheAccountHasBeenSaved");
            }
        }

        public static string TheActivityHasBeenSaved {
            get {
                return resourceManager.GetString("TheActivityHasBeenSaved");
            }
        }

        public static string TheAlertWasCreatedSuccessfullyButSubscriptionFailed {
            get {
                return resourceManager.GetString("TheAlertWasCreatedSuccessfullyButSubscriptionFailed");
            }
        }

        public static string TheAppropriateDataTypeForThisColumnIs_ {
            get {
                return resourceManager.GetString("TheAppropriateDataTypeForThisColumnIs_");
            }
        }

        /// <summary>
        /// TheAppropriateDataTypeForThisColumnIs_ and TheAppropriateDataTypeForThisColumnIs_Or_ are
        /// two entries. The getters do not build one from the other, so the caller picks the
        /// variant that fits the case at hand.
        /// </summary>
        public static string TheAppropriateDataTypeForThisColumnIs_Or_ {
            get {
                return resourceManager.GetString("TheAppropriateDataTypeForThisColumnIs_Or_");
            }
        }

        public static string TheBuildFailedAt_ {
            get {
                return resourceManager.GetString("TheBuildFailedAt_");
            }
        }

        public static string TheCampaignHasBeenSaved {
            get {
                return resourceManager.GetString("TheCampaignHasBeenSaved");
            }
        }

        public static string TheContactHasBeenSaved {
            get {
                return resourceManager.GetString("TheContactHasBeenSaved");
            }
        }

        /// <summary>
        /// TheCumulativeTotalMustBeEqualTo100 only returns text and checks no total. The figure 100
        /// sits in the key name and in the stored text. A different rule would call for a new key
        /// or edited text rather than any change in this getter.
        /// </summary>
        public static string TheCumulativeTotalMustBeEqualTo100 {
            get {
                return resourceManager.GetString("TheCumulativeTotalMustBeEqualTo100");
            }
        }

        public static string TheCurrentQueryHasNotBeenSavedDoYouWantToContinue {
            get {
                return resourceManager.GetString("TheCurrentQueryHasNotBeenSavedDoYouWantToContinue");
            }
        }

        public static string TheCustomTableHasBeenSaved {
            get {
                return resourceManager.GetString("TheCustomTableHasBeenSaved");
            }
        }

        public static string TheDatabaseHasBeenReverted {
            get {
                return resourceManager.GetString("TheDatabaseHasBeenReverted");
            }
        }

        public static string TheDatabasePrefixContainsInvalidCharacters {
            get {
                return resourceManager.GetString("TheDatabasePrefixContainsInvalidCharacters");
            }
        }

        public static string TheDatabase_IsCurrentlyUnavailable {
            get {
                return resourceManager.GetString("TheDatabase_IsCurrentlyUnavailable");
            }
        }

        public static string TheDataSetWasTooLargeToExportPleaseTryAgainWithAReducedDataSet {
            get {
                return resourceManager.GetString("TheDataSetWasTooLargeToExportPleaseTryAgainWithAReducedDataSet");
            }
        }

        public static string TheEndDateCantBeBeforeTheFromDate {
            get {
                return resourceManager.GetString("TheEndDateCantBeBeforeTheFromDate");
            }
        }

        /// <summary>
        /// TheEndDateCantBeBeforeTheFromDate and TheEndDateCantBeBeforeTheStartDate are distinct
        /// entries. Neither getter compares dates; each only supplies the message for a comparison
        /// made by its caller.
        /// </summary>
        public static string TheEndDateCantBeBeforeTheStartDate {
            get {
                return resourceManager.GetString("TheEndDateCantBeBeforeTheStartDate");
            }
        }

        public static string TheEstimatedQueryPlanIs {
            get {
                return resourceManager.GetString("TheEstimatedQueryPlanIs");
            }
        }

        public static string TheExpressionIsInvalid {
            get {
                return resourceManager.GetString("TheExpressionIsInvalid");
            }
        }

        public static string TheFileIsToBeFormattedInTheFollowingOrder {
            get {
                return resourceManager.GetString("TheFileIsToBeFormattedInTheFollowingOrder");
            }
        }

        public static string TheFilterAtRowIsMissingASelectionFor {
            get {
                return resourceManager.GetString("TheFilterAtRowIsMissingASelectionFor");
            }
        }

        public static string TheFollowingItemsAreMissing {
            get {
                return resourceManager.GetString("TheFollowingItemsAreMissing");
            }
        }

        public static string TheFollowingMappingsAreMissing {
            get {
                return resourceManager.GetString("TheFollowingMappingsAreMissing");
            }
        }

        public static string TheFollowingNParametersWillBeOverwritten {
            get {
                return resourceManager.GetString("TheFollowingNParametersWillBeOverwritten");
            }
        }

        /// <summary>
        /// TheFollowingParameterWillBeOverwritten and TheFollowingNParametersWillBeOverwritten are
        /// separate keys. No count is passed in or checked here, so choosing between them rests
        /// with the caller.
        /// </summary>
        public static string TheFollowingParameterWillBeOverwritten {
            get {
                return resourceManager.GetString("TheFollowingParameterWillBeOverwritten");
            }
        }

        public static string TheFollowingRebatesHaveFailedValidation {
            get {
                return resourceManager.GetString("TheFollowingRebatesHaveFailedValidation");
            }
        }

        public static string TheFollowingUsersDoNotHaveAccessToDashboard {
            get {
                return resourceManager.GetString("TheFollowingUsersDoNotHaveAccessToDashboard");
            }
        }

        public static string TheFollowingUsersDoNotHaveEmailAddresses_ {
            get {
                return resourceManager.GetString("TheFollowingUsersDoNotHaveEmailAddresses_");
            }
        }

        public static string TheGrowthComparisonEndDateCantBeBeforeTheStartDate {
            get {
                return resourceManager.GetString("TheGrowthComparisonEndDateCantBeBeforeTheStartDate");
            }
        }

        /// <summary>
        /// TheGrowthComparisonEndDateCantBeBeforeTheStartDate and
        /// TheGrowthComparisonPeriodCantOverlapTheRulePeriod are message texts only. Neither
        /// property tests dates or periods.
        /// </summary>
        public static string TheGrowthComparisonPeriodCantOverlapTheRulePeriod {
            get {
                return resourceManager.GetString("TheGrowthComparisonPeriodCantOverlapTheRulePeriod");
            }
        }

        public static string TheLeadHasBeenSaved {
            get {
                return resourceManager.GetString("TheLeadHasBeenSaved");
            }
        }

        public static string Then {
            get {
                return resourceManager.GetString("Then");
            }
        }

        public static string TheNestedTableDoesNotHaveAQueryAtThisIndex {
            get {
                return resourceManager.GetString("TheNestedTableDoesNotHaveAQueryAtThisIndex");
            }
        }

        public static string ThePageDidntLoadProperly {
            get {
                return resourceManager.GetString("ThePageDidntLoadProperly");
            }
        }

        public static string ThePageIsEmptyDueToLackOfPermissionsOrSimplyNoContentBeingCreated {
            get {
                return resourceManager.GetString("ThePageIsEmptyDueToLackOfPermissionsOrSimplyNoContentBeingCreated");
            }
        }

        public static string ThePageWillNowBeReloaded {
            get {
                return resourceManager.GetString("ThePageWillNowBeReloaded");
            }
        }

        public static string ThePartnerUsersPasswordCannotBeReset {
            get {
                return resourceManager.GetString("ThePartnerUsersPasswordCannotBeReset");
            }
        }

        public static string ThePast {
            get {
                return resourceManager.GetString("ThePast");
            }
        }

        /// <summary>
        /// ThePeriodTypeIsASyncPeriodType and SyncPeriodTypeHelpInfo read unrelated entries.
        /// Editing one text has no effect on the other, even though both keys share the words
        /// period type.
        /// </summary>
        public static string ThePeriodTypeIsASyncPeriodType {
            get {
                return resourceManager.GetString("ThePeriodTypeIsASyncPeriodType");
            }
        }

        /// <summary>
        /// This key embeds the vendor's name, yet it is returned unchanged. Only
        /// ThisEmailWasSentByDorlavexCRM substitutes the active brand's name.
        /// </summary>
        public static string TheDorlavexUsersPasswordCannotBeReset {
            get {
                return resourceManager.GetString("TheDorlavexUsersPasswordCannotBeReset");
            }
        }

        public static string TheProvidedSolutionFileHasADifferentSolutionNameToTheSolutionBeingUpgraded {
            get {
                return resourceManager.GetString("TheProvidedSolutionFileHasADifferentSolutionNameToTheSolutionBeingUpgraded");
            }
        }

        public static string TheQueryHasTimedOut {
            get {
                return resourceManager.GetString("TheQueryHasTimedOut");
            }
        }

        public static string ThereAreNoAttachmentsInThisRebateRule {
            get {
                return resourceManager.GetString("ThereAreNoAttachmentsInThisRebateRule");
            }
        }

        public static string ThereAreNoGroupsInThisProject {
            get {
                return resourceManager.GetString("ThereAreNoGroupsInThisProject");
            }
        }

        public static string ThereAreNoMatchingProjects {
            get {
                return resourceManager.GetString("ThereAreNoMatchingProjects");
            }
        }

        public static string ThereAreNoMatchingResultsInThisProject {
            get {
                return resourceManager.GetString("ThereAreNoMatchingResultsInThisProject");
            }
        }

        public static string ThereAreNoMatchingResultsInThisRebateRule {
            get {
                return resourceManager.GetString("ThereAreNoMatchingResultsInThisRebateRule");
            }
        }

        public static string ThereAreNoMatchingRulesInThisProject {
            get {
                return resourceManager.GetString("ThereAreNoMatchingRulesInThisProject");
            }
        }

        public static string ThereAreNoRows {
            get {
                return resourceManager.GetString("ThereAreNoRows");
            }
        }

        public static string ThereAreNoRowsToExport {
            get {
                return resourceManager.GetString("ThereAreNoRowsToExport");
            }
        }

        public static string ThereAreNoSeasonalCalendarsYet {
            get {
                return resourceManager.GetString("ThereAreNoSeasonalCalendarsYet");
            }
        }

        public static string ThereAreTooManyColumnsOfDataForThisDownloadLimitN {
            get {
                return resourceManager.GetString("ThereAreTooManyColumnsOfDataForThisDownloadLimitN");
            }
        }

        /// <summary>
        /// ThereAreTooManyColumnsOfDataForThisDownloadLimitN and
        /// ThereAreTooManyRowsOfDataForThisDownloadLimitN take no arguments and carry no limit
        /// value. Each returns its stored text exactly as GetString supplies it.
        /// </summary>
        public static string ThereAreTooManyRowsOfDataForThisDownloadLimitN {
            get {
                return resourceManager.GetString("ThereAreTooManyRowsOfDataForThisDownloadLimitN");
            }
        }

        public static string ThereIsAnErrorWithTheDashboard {
            get {
                return resourceManager.GetString("ThereIsAnErrorWithTheDashboard");
            }
        }

        public static string ThereIsAnErrorWithTheFavourite {
            get {
                return resourceManager.GetString("ThereIsAnErrorWithTheFavourite");
            }
        }

        public static string ThereIsAnIssueWithTheSsoConfigurationPleaseContactYourAdministrator {
            get {
                return resourceManager.GetString("ThereIsAnIssueWithTheSsoConfigurationPleaseContactYourAdministrator");
            }
        }

        public static string ThereIsNoBudgetData {
            get {
                return resourceManager.GetString("ThereIsNoBudgetData");
            }
        }

        public static string ThereIsNothingToDisplay {
            get {
                return resourceManager.GetString("ThereIsNothingToDisplay");
            }
        }

        public static string TheRelativeURLFromTheSourcesBaseURL {
            get {
                return resourceManager.GetString("TheRelativeURLFromTheSourcesBaseURL");
            }
        }

        public static string ThereWasAnErrorCreatingTheDatabase {
            get {
                return resourceManager.GetString("ThereWasAnErrorCreatingTheDatabase");
            }
        }

        public static string ThereWereOneOrMoreErrorsWhileCompletingYourRequest {
            get {
                return resourceManager.GetString("ThereWereOneOrMoreErrorsWhileCompletingYourRequest");
            }
        }

        public static string TheSameCriteria {
            get {
                return resourceManager.GetString("TheSameCriteria");
            }
        }

        public static string TheSelectedFileIsEmpty {
            get {
                return resourceManager.GetString("TheSelectedFileIsEmpty");
            }
        }

        public static string TheSelectedFileTypeIsNotSupportedForUploadSupportedFileTypesIncludeTheFollowing {
            get {
                return resourceManager.GetString("TheSelectedFileTypeIsNotSupportedForUploadSupportedFileTypesIncludeTheFollowing");
            }
        }

        /// <summary>
        /// The 8000x8000 figure lives only in the key name and its text. This getter measures no
        /// image and enforces no size, so a changed limit calls for a new key or edited text rather
        /// than a code change here.
        /// </summary>
        public static string TheSelectedImageIsTooLargePleaseSelectAnImageLessThan8000x8000Pixels {
            get {
                return resourceManager.GetString("TheSelectedImageIsTooLargePleaseSelectAnImageLessThan8000x8000Pixels");
            }
        }

        public static string TheseUsersHaveBeenCreatedButNotEnabled {
            get {
                return resourceManager.GetString("TheseUsersHaveBeenCreatedButNotEnabled");
            }
        }

        public static string TheSharedUserUploadsCannotBeGivenOwners {
            get {
                return resourceManager.GetString("TheSharedUserUploadsCannotBeGivenOwners");
            }
        }

        public static string TheSubmittedSolutionDoesNotNeedMappings {
            get {
                return resourceManager.GetString("TheSubmittedSolutionDoesNotNeedMappings");
            }
        }

        public static string TheSubmittedSolutionRequiresMappings {
            get {
                return resourceManager.GetString("TheSubmittedSolutionRequiresMappings");
            }
        }

        public static string TheSyncFailedAt_ {
            get {
                return resourceManager.GetString("TheSyncFailedAt_");
            }
        }

        public static string TheSyncItemDoesNotExist {
            get {
                return resourceManager.GetString("TheSyncItemDoesNotExist");
            }
        }

        public static string TheSystemIsCurrentlyBeingUpgraded {
            get {
                return resourceManager.GetString("TheSystemIsCurrentlyBeingUpgraded");
            }
        }

        public static string TheTeamHasBeenSaved {
            get {
                return resourceManager.GetString("TheTeamHasBeenSaved");
            }
        }

        public static string TheTitleFieldCannotContainTheFollowingCharacters_ {
            get {
                return resourceManager.GetString("TheTitleFieldCannotContainTheFollowingCharacters_");
            }
        }

        /// <summary>
        /// The trial properties here return fixed texts. No expiry date or remaining day count is
        /// computed in this class, and any value a text needs comes from whoever formats it.
        /// </summary>
        public static string TheTrialExpiresIn_Days {
            get {
                return resourceManager.GetString("TheTrialExpiresIn_Days");
            }
        }

        public static string TheTrialHasExpired {
            get {
                return resourceManager.GetString("TheTrialHasExpired");
            }
        }

        public static string TheTrialIsAboutToExpire {
            get {
                return resourceManager.GetString("TheTrialIsAboutToExpire");
            }
        }

        public static string TheTrialWillExpire {
            get {
                return resourceManager.GetString("TheTrialWillExpire");
            }
        }

        public static string TheUploadedDataHadTheFollowingProblems_ {
            get {
                return resourceManager.GetString("TheUploadedDataHadTheFollowingProblems_");
            }
        }

        public static string TheUploadedZipFileIsInvalidOrCorrupt {
            get {
                return resourceManager.GetString("TheUploadedZipFileIsInvalidOrCorrupt");
            }
        }

        public static string TheUsernameOrPasswordProvidedIsIncorrect {
            get {
                return resourceManager.GetString("TheUsernameOrPasswordProvidedIsIncorrect");
            }
        }

        public static string TheUsersHaveBeenSentSignInDetails {
            get {
                return resourceManager.GetString("TheUsersHaveBeenSentSignInDetails");
            }
        }

        public static string TheValueSpecifiedForTheFilterIsInvalid {
            get {
                return resourceManager.GetString("TheValueSpecifiedForTheFilterIsInvalid");
            }
        }

        public static string TheVarianceEndMonthCantBeBeforeTheVarianceStartMonth {
            get {
                return resourceManager.GetString("TheVarianceEndMonthCantBeBeforeTheVarianceStartMonth");
            }
        }

        public static string The_WasNotFound {
            get {
                return resourceManager.GetString("The_WasNotFound");
            }
        }

        public static string ThirdColumnShouldBeNamedEndAndBeOfTypeDateTime {
            get {
                return resourceManager.GetString("ThirdColumnShouldBeNamedEndAndBeOfTypeDateTime");
            }
        }

        /// <summary>
        /// ThirtyMinutes yields a label, not a TimeSpan or any number of minutes. Code that needs
        /// the duration itself has to produce it separately.
        /// </summary>
        public static string ThirtyMinutes {
            get {
                return resourceManager.GetString("ThirtyMinutes");
            }
        }

        public static string ThisAccount {
            get {
                return resourceManager.GetString("ThisAccount");
            }
        }

        public static string ThisChangeLeavesAUserWithoutAccessToAnyDimensions {
            get {
                return resourceManager.GetString("ThisChangeLeavesAUserWithoutAccessToAnyDimensions");
            }
        }

        public static string ThisChangeLeavesAUserWithoutAccessToAnyMeasures {
            get {
                return resourceManager.GetString("ThisChangeLeavesAUserWithoutAccessToAnyMeasures");
            }
        }

        public static string ThisChangeLeavesAUserWithoutAccessToAnyStreams {
            get {
                return resourceManager.GetString("ThisChangeLeavesAUserWithoutAccessToAnyStreams");
            }
        }

        /// <summary>
        /// The six ThisChangeLeaves keys form a grid: the AUser and NUsers forms, each for
        /// Dimensions, Measures and Streams. Each getter reads its own entry, and no rule in code
        /// picks among them.
        /// </summary>
        public static string ThisChangeLeavesNUsersWithoutAccessToAnyDimensions {
            get {
                return resourceManager.GetString("ThisChangeLeavesNUsersWithoutAccessToAnyDimensions");
            }
        }

        public static string ThisChangeLeavesNUsersWithoutAccessToAnyMeasures {
            get {
                return resourceManager.GetString("ThisChangeLeavesNUsersWithoutAccessToAnyMeasures");
            }
        }

        public static string ThisChangeLeavesNUsersWithoutAccessToAnyStreams {
            get {
                return resourceManager.GetString("ThisChangeLeavesNUsersWithoutAccessToAnyStreams");
            }
        }

        public static string ThisChartDoesntPlotNegativeValues {
            get {
                return resourceManager.GetString("ThisChartDoesntPlotNegativeValues");
            }
        }

        public static string ThisCustomActionHistoryWasMadeByAPatchDelta {
            get {
                return resourceManager.GetString("ThisCustomActionHistoryWasMadeByAPatchDelta");
            }
        }

        public static string ThisDashboardHasAnActive_ {
            get {
                return resourceManager.GetString("ThisDashboardHasAnActive_");
            }
        }

        public static string ThisDashboardIsNoLongerAvailable {
            get {
                return resourceManager.GetString("ThisDashboardIsNoLongerAvailable");
            }
        }

        public static string ThisDataItemLooksLikeItContainsBudgetData {
            get {
                return resourceManager.GetString("ThisDataItemLooksLikeItContainsBudgetData");
            }
        }

        /// <summary>
        /// Unlike its neighbours, this property does not return the resource text unchanged. Every
        /// occurrence of the literal "Dorlavex" in the looked-up text is swapped for
        /// brand.Core.Name, so the footer names whichever brand is active rather than the vendor.
        /// The swap is case-sensitive and ordinal, so a translation that spells the name in another
        /// case or form keeps it untouched. If the resource text for this key is ever missing,
        /// GetString returns null and the Replace call throws a NullReferenceException instead of
        /// yielding null like the other properties. Translators must therefore keep the exact token
        /// "Dorlavex" in every culture for the branding to apply.
        /// </summary>
        public static string ThisEmailWasSentByDorlavexCRM {
            // brand.Core.Name is read on every access and not captured once. If the name read
            // there differs between two reads, the two returned strings differ as well.
            get {
                // Replace works on the looked-up text, matching the substring anywhere, even
                // inside a longer word. With a brand named Nova, the text "Sent by Dorlavex CRM"
                // becomes "Sent by Nova CRM", and "DorlavexCRM" becomes "NovaCRM". When the brand
                // name is null, String.Replace removes each match instead of substituting.
                return resourceManager.GetString("ThisEmailWasSentByDorlavexCRM").Replace("Dorlavex", brand.Core.Name);
            }
        }

        public static string ThisEndDateIsAfterTheValidationPeriodOfRule_ {
            get {
                return resourceManager.GetString("ThisEndDateIsAfterTheValidationPeriodOfRule_");
            }
        }

        public static string ThisFavouriteHasAnActive_ {
            get {
                return resourceManager.GetString("ThisFavouriteHasAnActive_");
            }
        }

        public static string ThisFavouriteIsNoLongerAvailable {
            get {
                return resourceManager.GetString("ThisFavouriteIsNoLongerAvailable");
            }
        }

        public static string ThisFieldIsRequired {
            get {
                return resourceManager.GetString("ThisFieldIsRequired");
            }
        }

        public static string ThisFileHas {
            get {
                return resourceManager.GetString("ThisFileHas");
            }
        }

        public static string ThisFileHasAHeaderRow {
            get {
                return resourceManager.GetString("ThisFileHasAHeaderRow");
            }
        }

        public static string ThisIsAParentRebateAllRelatedAlternateRebatesWillAlsoBeDeleted {
            get {
                return resourceManager.GetString("ThisIsAParentRebateAllRelatedAlternateRebatesWillAlsoBeDeleted");
            }
        }

        public static string ThisIsYourCurrentPassword {
            get {
                return resourceManager.GetString("ThisIsYourCurrentPassword");
            }
        }

        public static string ThisItemHasBeenUpdated {
            get {
                return resourceManager.GetString("ThisItemHasBeenUpdated");
            }
        }

        public static string ThisItemHasFilters {
            get {
                return resourceManager.GetString("ThisItemHasFilters");
            }
        }

        public static string ThisItemHasOtherDependencies {
            get {
                return resourceManager.GetString("ThisItemHasOtherDependencies");
            }
        }

        public static string ThisLayoutUsesCustomColumns {
            get {
                return resourceManager.GetString("ThisLayoutUsesCustomColumns");
            }
        }

        public static string ThisMapTypeDoesNotSupportMoreThanOneMeasure {
            get {
                return resourceManager.GetString("ThisMapTypeDoesNotSupportMoreThanOneMeasure");
            }
        }

        public static string ThisMapTypeDoesNotSupportThisMode {
            get {
                return resourceManager.GetString("ThisMapTypeDoesNotSupportThisMode");
            }
        }

        /// <summary>
        /// ThisMonth, ThisWeek, ThisYear, ThisPeriod and Today are labels only. None of these
        /// getters reads the clock or computes a date range.
        /// </summary>
        public static string ThisMonth {
            get {
                return resourceManager.GetString("ThisMonth");
            }
        }

        public static string ThisOrganisationIsDisabled {
            get {
                return resourceManager.GetString("ThisOrganisationIsDisabled");
            }
        }

        public static string ThisPageIsMovingTo_PleaseUpdateAnyBookmarksEtc {
            get {
                return resourceManager.GetString("ThisPageIsMovingTo_PleaseUpdateAnyBookmarksEtc");
            }
        }

        public static string ThisPasswordResetLinkIsInvalidOrHasExpiredYouCanRequestANewOneOnThe {
            get {
                return resourceManager.GetString("ThisPasswordResetLinkIsInvalidOrHasExpiredYouCanRequestANewOneOnThe");
            }
        }

        public static string ThisPeriod {
            get {
                return resourceManager.GetString("ThisPeriod");
            }
        }

        public static string ThisProjectHasPostedTransactionsThatWillAlsoBeDeleted {
            get {
                return resourceManager.GetString("ThisProjectHasPostedTransactionsThatWillAlsoBeDeleted");
            }
        }

        public static string ThisRebateIs_ForAll_ {
            get {
                return resourceManager.GetString("ThisRebateIs_ForAll_");
            }
        }

        public static string ThisRebateReturnedNoResults {
            get {
                return resourceManager.GetString("ThisRebateReturnedNoResults");
            }
        }

        public static string ThisRuleHasCalculatedResultsToChangeBracketDeleteThoseFirst {
            get {
                return resourceManager.GetString("ThisRuleHasCalculatedResultsToChangeBracketDeleteThoseFirst");
            }
        }

        public static string ThisRuleIsProRata {
            get {
                return resourceManager.GetString("ThisRuleIsProRata");
            }
        }

        public static string ThisStartDateIsBeforeTheValidationPeriodOfRule_ {
            get {
                return resourceManager.GetString("ThisStartDateIsBeforeTheValidationPeriodOfRule_");
            }
        }

        public static string ThisSubscriptionDoesNotExist {
            get {
                return resourceManager.GetString("ThisSubscriptionDoesNotExist");
            }
        }

        public static string ThisSubscriptionNoLongerExists {
            get {
                return resourceManager.GetString("ThisSubscriptionNoLongerExists");
            }
        }

        /// <summary>
        /// The Dorlavex in this key is returned exactly as stored in the entry. No brand
        /// substitution runs here, so any product name in the text appears unchanged whatever brand
        /// is active.
        /// </summary>
        public static string ThisVersionWasClonedFromAnotherDorlavexConnect {
            get {
                return resourceManager.GetString("ThisVersionWasClonedFromAnotherDorlavexConnect");
            }
        }

        public static string ThisWeek {
            get {
                return resourceManager.GetString("ThisWeek");
            }
        }

        public static string ThisWillCreate1RuleItWillReplaceTheExisting_Criterion {
            get {
                return resourceManager.GetString("ThisWillCreate1RuleItWillReplaceTheExisting_Criterion");
            }
        }

        /// <summary>
        /// ThisWillCreate1RuleItWillReplaceTheExisting_Criterion and
        /// ThisWillCreate_RuleTheyWillReplaceTheExisting_Criterion are separate entries. Neither
        /// getter counts rules, so the caller decides which one applies.
        /// </summary>
        public static string ThisWillCreate_RuleTheyWillReplaceTheExisting_Criterion {
            get {
                return resourceManager.GetString("ThisWillCreate_RuleTheyWillReplaceTheExisting_Criterion");
            }
        }

        public static string ThisWillForceUsersToSetANewPasswordOnSignInAreYouSureYouWantToContinue_Q {
            get {
                return resourceManager.GetString("ThisWillForceUsersToSetANewPasswordOnSignInAreYouSureYouWantToContinue_Q");
            }
        }

        public static string ThisWillForceUsersToSignInAgainAreYouSureYouWantToContinue_Q {
            get {
                return resourceManager.GetString("ThisWillForceUsersToSignInAgainAreYouSureYouWantToContinue_Q");
            }
        }

        public static string ThisWillLockAllSelectedUsersAreYouSureYouWantToContinue_Q {
            get {
                return resourceManager.GetString("ThisWillLockAllSelectedUsersAreYouSureYouWantToContinue_Q");
            }
        }

        public static string ThisWillOverwriteAnyExistingMoments {
            get {
                return resourceManager.GetString("ThisWillOverwriteAnyExistingMoments");
            }
        }

        public static string ThisWillReplaceTheDataItemWith {
            get {
                return resourceManager.GetString("ThisWillReplaceTheDataItemWith");
            }
        }

        public static string ThisWillResetTheUsersPasswordAreYouSureYouWantToContinue_Q {
            get {
                return resourceManager.GetString("ThisWillResetTheUsersPasswordAreYouSureYouWantToContinue_Q");
            }
        }

        public static string ThisYear {
            get {
                return resourceManager.GetString("ThisYear");
            }
        }

        public static string ThresholdsBasedOn {
            get {
                return resourceManager.GetString("ThresholdsBasedOn");
            }
        }

        /// <summary>
        /// The day name comes from the resource entry, not from the culture's DateTimeFormatInfo.
        /// It can therefore differ from the day names that .NET date formatting produces for the
        /// same culture.
        /// </summary>
        public static string Thursday {
            get {
                return resourceManager.GetString("Thursday");
            }
        }

        public static string Ticker {
            get {
                return resourceManager.GetString("Ticker");
            }
        }

        public static string Time {
            get {
                return resourceManager.GetString("Time");
            }
        }

        public static string TimedRefresh {
            get {
                return resourceManager.GetString("TimedRefresh");
            }
        }

        /// <summary>
        /// TimeIntervalCannotBeGreaterThan24Hours supplies the message only. No interval is
        /// compared with 24 hours in this getter, and the figure lives only in the key name and its
        /// text.
        /// </summary>
        public static string TimeIntervalCannotBeGreaterThan24Hours {
            get {
                return resourceManager.GetString("TimeIntervalCannotBeGreaterThan24Hours");
            }
        }

        public static string Timezone {
            get {
                return resourceManager.GetString("Timezone");
            }
        }

        /// <summary>
        /// Time_Milliseconds and Time_Minutes are unit labels. No conversion between units takes
        /// place in either getter.
        /// </summary>
        public static string Time_Milliseconds {
            get {
                return resourceManager.GetString("Time_Milliseconds");
            }
        }

        public static string Time_Minutes {
            get {
                return resourceManager.GetString("Time_Minutes");
            }
        }

        public static string Title {
            get {
                return resourceManager.GetString("Title");
            }
        }

        public static string TitleCannotBeANumber {
            get {
                return resourceManager.GetString("TitleCannotBeANumber");
            }
        }

        public static string TitleCannotContainTheseCharacters_ {
            get {
                return resourceManager.GetString("TitleCannotContainTheseCharacters_");
            }
        }

        /// <summary>
        /// TitleColon reads its own key, separate from Title. Any colon is part of the stored text
        /// rather than appended in code, so punctuation and spacing can differ by culture through
        /// the resource entry alone.
        /// </summary>
        public static string TitleColon {
            get {
                return resourceManager.GetString("TitleColon");
            }
        }

        public static string TitleIsInvalid {
            get {
                return resourceManager.GetString("TitleIsInvalid");
            }
        }

        public static string TitleIsRequired {
            get {
                return resourceManager.GetString("TitleIsRequired");
            }
        }

        public static string TitleIsUsedIn_ {
            get {
                return resourceManager.GetString("TitleIsUsedIn_");
            }
        }

        public static string TitleMustBeUnique {
            get {
                return resourceManager.GetString("TitleMustBeUnique");
            }
        }

        public static string To {
            get {
                return resourceManager.GetString("To");
            }
        }

        public static string ToDate_ {
            get {
                return resourceManager.GetString("ToDate_");
            }
        }

        public static string Today {
            get {
                return resourceManager.GetString("Today");
            }
        }

        public static string ToDeleteBracketsSelectTheFirstOrLastBracket {
            get {
                return resourceManager.GetString("ToDeleteBracketsSelectTheFirstOrLastBracket");
            }
        }

        /// <summary>
        /// Together ends the range named in the file path, which starts at SyncPeriodTypeHelpInfo.
        /// It follows the same single-lookup pattern as the other plain getters.
        /// </summary>
        public static string Together {
            get {
                return resourceManager.GetString("Together");
            }
        }
    }
}
