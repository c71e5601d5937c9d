/*
 * Serves one alphabetical slice of the localized interface text, ShowTotalsAsAverage through
 * SyncPending, as static read-only properties on the partial Language class. Each getter passes a
 * string key identical to its own name to the shared resourceManager field and returns what that
 * lookup gives back. Nothing is cached, so every read runs a fresh lookup. Three getters also run
 * string.Replace on the result, swapping the literal product name for brand.Core.Name, which is
 * read anew on each access. The only ordering need is that resourceManager, and brand for those
 * three, be assigned before the first read, or the access throws a NullReferenceException.
 */
using System.Resources;
using Dorlavex.Branding;

namespace Dorlavex.MultiLingual.LanguageResources
{
    public static partial class Language
    {
        #region Language Resources
        /// <summary>
        /// Every member here is an expression-bodied getter rather than a stored field, so the
        /// lookup repeats on each access. No culture argument is passed, so the culture used is
        /// settled at the moment of each read. For example, read ShowTotalsAsAverage, let the
        /// lookup's culture change, then read it again, and the two calls can return different
        /// strings. A copy kept in a local variable stays as first read.
        /// </summary>
        public static string ShowTotalsAsAverage => resourceManager.GetString("ShowTotalsAsAverage");
        /// <summary>
        /// The string literal is the only link between a property and its resource. Renaming
        /// ShowURL through a refactoring tool changes the identifier but not the literal. A literal
        /// that no longer names an existing resource still compiles and fails only when the lookup
        /// runs. Keep identifier and literal identical on every line of this region.
        /// </summary>
        public static string ShowURL => resourceManager.GetString("ShowURL");
        public static string ShowUsers => resourceManager.GetString("ShowUsers");
        /// <summary>
        /// SignIn, SignInPageWillPromoteSamlLogin and the two SignInVia entries share a prefix and
        /// nothing else: each is its own lookup, and no getter falls back to a shorter key when a
        /// longer one is absent.
        /// </summary>
        public static string SignIn => resourceManager.GetString("SignIn");
        public static string SignInPageWillPromoteSamlLogin => resourceManager.GetString("SignInPageWillPromoteSamlLogin");
        public static string SignInViaUsernamePassword => resourceManager.GetString("SignInViaUsernamePassword");
        /// <summary>
        /// The trailing underscore in SignInVia_ is part of the key, just as in SubdatabaseSetTo_
        /// and SubscriptionHasBeenQueuedForSendingTo_ further down. None of these getters formats
        /// or fills anything; the text is returned raw, so any values it needs inserted are
        /// supplied at the call site.
        /// </summary>
        public static string SignInVia_ => resourceManager.GetString("SignInVia_");
        public static string SignOut => resourceManager.GetString("SignOut");
        /// <summary>
        /// SignOut_LC is a lookup of its own, not SignOut lowered in code, so a translation edited
        /// under one key leaves the other unchanged. SignOut sorts first because, when one name is
        /// a prefix of the other, the shorter wins.
        /// </summary>
        public static string SignOut_LC => resourceManager.GetString("SignOut_LC");
        public static string SingleCurrency => resourceManager.GetString("SingleCurrency");
        public static string SingleSignOnServiceURL => resourceManager.GetString("SingleSignOnServiceURL");
        public static string SingleSignOnSSO => resourceManager.GetString("SingleSignOnSSO");
        public static string Site => resourceManager.GetString("Site");
        public static string Size => resourceManager.GetString("Size");
        public static string Size_MB => resourceManager.GetString("Size_MB");
        public static string SleepBetween => resourceManager.GetString("SleepBetween");
        public static string SleepFrom => resourceManager.GetString("SleepFrom");
        public static string SleepOnWeekends => resourceManager.GetString("SleepOnWeekends");
        public static string SleepTo => resourceManager.GetString("SleepTo");
        /// <summary>
        /// Capitalized keys with underscores, such as SLEEP_FROM_AND_TO_CANNOT_MATCH, are fetched
        /// exactly like the mixed-case ones. The list is ordered without regard to case, so this
        /// entry follows SleepTo instead of opening a separate block of capitals: comparing
        /// 'sleept' with 'sleep_' puts the letter first.
        /// </summary>
        public static string SLEEP_FROM_AND_TO_CANNOT_MATCH => resourceManager.GetString("SLEEP_FROM_AND_TO_CANNOT_MATCH");
        public static string Smiley => resourceManager.GetString("Smiley");
        /// <summary>
        /// SMTP lands after Smiley because the order compares 'smi' with 'smt' letter by letter
        /// with case ignored; SMTPError, SMTPIsNotConfigured and SMTPSuccessful then follow by the
        /// same rule.
        /// </summary>
        public static string SMTP => resourceManager.GetString("SMTP");
        public static string SMTPError => resourceManager.GetString("SMTPError");
        public static string SMTPIsNotConfigured => resourceManager.GetString("SMTPIsNotConfigured");
        public static string SMTPSuccessful => resourceManager.GetString("SMTPSuccessful");
        public static string Snapshot => resourceManager.GetString("Snapshot");
        public static string SnapshotPeriod => resourceManager.GetString("SnapshotPeriod");
        public static string SnapshotTimezone => resourceManager.GetString("SnapshotTimezone");
        /// <summary>
        /// The underscore sorts after every letter. SNAPSHOT_AND_INCREMENTAL_BOTH_SUPPLIED_ERROR
        /// follows SnapshotTimezone because, once case is ignored, the comparison reaches 't'
        /// against '_' and places the underscore later. New keys go in by the same rule so the
        /// region keeps one consistent order.
        /// </summary>
        public static string SNAPSHOT_AND_INCREMENTAL_BOTH_SUPPLIED_ERROR => resourceManager.GetString("SNAPSHOT_AND_INCREMENTAL_BOTH_SUPPLIED_ERROR");
        public static string SNAPSHOT_PERIOD_DOES_NOT_EXIST => resourceManager.GetString("SNAPSHOT_PERIOD_DOES_NOT_EXIST");
        public static string SNAPSHOT_PERIOD_REQUIRED_ERROR => resourceManager.GetString("SNAPSHOT_PERIOD_REQUIRED_ERROR");
        public static string SNAPSHOT_RETENTION_DAYS_REQUIRED_ERROR => resourceManager.GetString("SNAPSHOT_RETENTION_DAYS_REQUIRED_ERROR");
        public static string SNAPSHOT_TIMEZONE_REQUIRED_ERROR => resourceManager.GetString("SNAPSHOT_TIMEZONE_REQUIRED_ERROR");
        public static string Solution => resourceManager.GetString("Solution");
        /// <summary>
        /// SolutionInstall_Mapping_* precede SolutionNotFound since 'i' comes before 'n'. The
        /// Solution_InstallationWizard* keys below land after SolutionTemplates because the
        /// underscore straight after 'Solution' sorts past every letter. The two families differ in
        /// spelling and underscores, so each key has to be copied character for character.
        /// </summary>
        public static string SolutionInstall_Mapping_NoDashboardsToInstall => resourceManager.GetString("SolutionInstall_Mapping_NoDashboardsToInstall");
        public static string SolutionInstall_Mapping_NoDatabasesToInstall => resourceManager.GetString("SolutionInstall_Mapping_NoDatabasesToInstall");
        public static string SolutionInstall_Mapping_NoFavouritesToInstall => resourceManager.GetString("SolutionInstall_Mapping_NoFavouritesToInstall");
        public static string SolutionInstall_Mapping_SelectDashboardsToInstall => resourceManager.GetString("SolutionInstall_Mapping_SelectDashboardsToInstall");
        public static string SolutionInstall_Mapping_SelectDatabasesToInstall => resourceManager.GetString("SolutionInstall_Mapping_SelectDatabasesToInstall");
        public static string SolutionInstall_Mapping_SelectFavouritesToInstall => resourceManager.GetString("SolutionInstall_Mapping_SelectFavouritesToInstall");
        public static string SolutionNotFound => resourceManager.GetString("SolutionNotFound");
        /// <summary>
        /// Solutions sits between SolutionNotFound and SolutionSuccessfullyInstalled because, with
        /// case ignored, 'solutions' is a prefix of 'solutionsuccessfullyinstalled' and the shorter
        /// string sorts first.
        /// </summary>
        public static string Solutions => resourceManager.GetString("Solutions");
        public static string SolutionSuccessfullyInstalled => resourceManager.GetString("SolutionSuccessfullyInstalled");
        public static string SolutionSuccessfullyUpgraded => resourceManager.GetString("SolutionSuccessfullyUpgraded");
        /// <summary>
        /// SolutionsUsedIn follows SolutionSuccessfullyUpgraded: both begin 'solutionsu' once case
        /// is ignored, and the next letters, 'c' and 's', decide the order.
        /// </summary>
        public static string SolutionsUsedIn => resourceManager.GetString("SolutionsUsedIn");
        public static string SolutionTemplates => resourceManager.GetString("SolutionTemplates");
        /// <summary>
        /// Inside this family, Solution_InstallationWizardTitle_Summary precedes
        /// Solution_InstallationWizard_MappingMissing, since comparing 'wizardt' with 'wizard_'
        /// puts the letter before the underscore.
        /// </summary>
        public static string Solution_InstallationWizardTitle_Mapping => resourceManager.GetString("Solution_InstallationWizardTitle_Mapping");
        public static string Solution_InstallationWizardTitle_Selection => resourceManager.GetString("Solution_InstallationWizardTitle_Selection");
        public static string Solution_InstallationWizardTitle_Summary => resourceManager.GetString("Solution_InstallationWizardTitle_Summary");
        public static string Solution_InstallationWizard_MappingMissing => resourceManager.GetString("Solution_InstallationWizard_MappingMissing");
        public static string Solution_InstallationWizard_PleaseClickFinishToInstall => resourceManager.GetString("Solution_InstallationWizard_PleaseClickFinishToInstall");
        public static string SomeLocalCurrenciesAreNotAssigned => resourceManager.GetString("SomeLocalCurrenciesAreNotAssigned");
        public static string SomeRulesAreParentRulesAllChildrenRulesWillAlsoBeDeleted => resourceManager.GetString("SomeRulesAreParentRulesAllChildrenRulesWillAlsoBeDeleted");
        public static string SomethingWentWrong => resourceManager.GetString("SomethingWentWrong");
        public static string SomethingWentWrongWithTheSignInAttemptPleaseTryAgainOrContactYourAdministrator => resourceManager.GetString("SomethingWentWrongWithTheSignInAttemptPleaseTryAgainOrContactYourAdministrator");
        public static string SorryOnly_DecimalPlacesAllowed => resourceManager.GetString("SorryOnly_DecimalPlacesAllowed");
        public static string SorryThereWasAProblemSaving => resourceManager.GetString("SorryThereWasAProblemSaving");
        public static string SorryWeCouldntReadThatFile => resourceManager.GetString("SorryWeCouldntReadThatFile");
        public static string Sort => resourceManager.GetString("Sort");
        public static string SortColumnDoesNotExist => resourceManager.GetString("SortColumnDoesNotExist");
        public static string SortTheGridByThisColumn => resourceManager.GetString("SortTheGridByThisColumn");
        public static string Source => resourceManager.GetString("Source");
        public static string SourceAlreadyHasItem => resourceManager.GetString("SourceAlreadyHasItem");
        public static string SourceDatabase => resourceManager.GetString("SourceDatabase");
        /// <summary>
        /// SourceIsPartOfASolution here and Source_IsPartOfASolution further down are two resources
        /// with two properties. Deleting a property makes its callers fail to compile. Deleting
        /// only the resource leaves them compiling and failing at run time, so remove both or
        /// neither.
        /// </summary>
        public static string SourceIsPartOfASolution => resourceManager.GetString("SourceIsPartOfASolution");
        public static string SourceMapping => resourceManager.GetString("SourceMapping");
        public static string SourceProcessing => resourceManager.GetString("SourceProcessing");
        public static string Sources => resourceManager.GetString("Sources");
        public static string SourcesUsedInMappings_SelectAsRequired_ => resourceManager.GetString("SourcesUsedInMappings_SelectAsRequired_");
        public static string SourcesUsedInThisDatabaseDesign_SelectAsRequired_ => resourceManager.GetString("SourcesUsedInThisDatabaseDesign_SelectAsRequired_");
        /// <summary>
        /// SourceType comes after both SourcesUsed* keys because, past the shared 'source', 's'
        /// sorts before 't'. The trailing underscore on those two keys is part of each name.
        /// </summary>
        public static string SourceType => resourceManager.GetString("SourceType");
        public static string Source_IsPartOfASolution => resourceManager.GetString("Source_IsPartOfASolution");
        public static string Spacer => resourceManager.GetString("Spacer");
        public static string Sparklines => resourceManager.GetString("Sparklines");
        public static string Special => resourceManager.GetString("Special");
        public static string Split => resourceManager.GetString("Split");
        public static string SplitComponents => resourceManager.GetString("SplitComponents");
        public static string SplitView => resourceManager.GetString("SplitView");
        public static string Spreadsheet => resourceManager.GetString("Spreadsheet");
        /// <summary>
        /// SQL, SQLCompare, SQLIdentity, SqlLookup and SQLTypeAhead mix 'SQL' and 'Sql'. The order
        /// ignores case, so SqlLookup sits between SQLIdentity and SQLTypeAhead, but C# identifiers
        /// do not ignore case. A property named Sql would be a new member beside SQL, and each
        /// literal keeps the casing it has.
        /// </summary>
        public static string SQL => resourceManager.GetString("SQL");
        public static string SQLCompare => resourceManager.GetString("SQLCompare");
        public static string SQLIdentity => resourceManager.GetString("SQLIdentity");
        public static string SqlLookup => resourceManager.GetString("SqlLookup");
        public static string SQLTypeAhead => resourceManager.GetString("SQLTypeAhead");
        public static string SSL_Q => resourceManager.GetString("SSL_Q");
        public static string Stacked => resourceManager.GetString("Stacked");
        public static string StackedBars => resourceManager.GetString("StackedBars");
        public static string StackedCharts => resourceManager.GetString("StackedCharts");
        /// <summary>
        /// StackTrace follows the three Stacked keys because, ignoring case, 'stacke' comes before
        /// 'stackt'. It is fetched like any other label, and the getter adds nothing to the text.
        /// </summary>
        public static string StackTrace => resourceManager.GetString("StackTrace");
        public static string StagingItem => resourceManager.GetString("StagingItem");
        public static string Standard => resourceManager.GetString("Standard");
        public static string Start => resourceManager.GetString("Start");
        public static string StartAgain => resourceManager.GetString("StartAgain");
        public static string StartDate => resourceManager.GetString("StartDate");
        public static string Started => resourceManager.GetString("Started");
        public static string StartedAt => resourceManager.GetString("StartedAt");
        public static string StartingPeriod => resourceManager.GetString("StartingPeriod");
        /// <summary>
        /// The double underscore in Starting__Earlier belongs to the key; written with a single
        /// underscore it names a different resource. It follows StartingPeriod because '_' sorts
        /// after 'p'.
        /// </summary>
        public static string Starting__Earlier => resourceManager.GetString("Starting__Earlier");
        public static string StartMonth => resourceManager.GetString("StartMonth");
        public static string StartMonthCannotBeAfterEndMonth => resourceManager.GetString("StartMonthCannotBeAfterEndMonth");
        /// <summary>
        /// StartMonthColon is its own lookup rather than StartMonth with a colon appended here. The
        /// getters add no punctuation, so the two texts can be changed independently.
        /// </summary>
        public static string StartMonthColon => resourceManager.GetString("StartMonthColon");
        public static string Starts => resourceManager.GetString("Starts");
        public static string StartsWith => resourceManager.GetString("StartsWith");
        public static string StartTime => resourceManager.GetString("StartTime");
        public static string StartYear => resourceManager.GetString("StartYear");
        public static string State => resourceManager.GetString("State");
        public static string Statement => resourceManager.GetString("Statement");
        /// <summary>
        /// StatementCustomisation is the last plain lookup before the two branded entries. Plain
        /// getters never touch the string they receive, so a null result reaches the caller as null
        /// instead of throwing here. The branded getters below call Replace on it.
        /// </summary>
        public static string StatementCustomisation => resourceManager.GetString("StatementCustomisation");
        /// <summary>
        /// The resource text is read first, and then every occurrence of the built-in product name
        /// is replaced with the configured brand name. Replace is ordinal and case-sensitive. For
        /// example, "Help improve Dorlavex" becomes "Help improve Acme" when brand.Core.Name is
        /// "Acme". A lowercase "dorlavex" in a translation would be left unchanged.
        /// </summary>
        public static string StatementImproveDorlavex => resourceManager.GetString("StatementImproveDorlavex").Replace("Dorlavex", brand.Core.Name);
        /// <summary>
        /// The same brand substitution as the entry above applies, with the same rule: a missing
        /// key throws here rather than yielding null. Translators must keep the product name
        /// spelled exactly "Dorlavex" for the swap to take effect.
        /// </summary>
        public static string StatementProvidingConsent => resourceManager.GetString("StatementProvidingConsent").Replace("Dorlavex", brand.Core.Name);
        /// <summary>
        /// Statements sorts after StatementProvidingConsent because, with case ignored, 'p'
        /// precedes 's'. From here on the getters go back to plain lookups, and brand.Core.Name is
        /// not read again until SyncClientObsoleteVersionDetails_PartOne.
        /// </summary>
        public static string Statements => resourceManager.GetString("Statements");
        public static string StatementsAndAccounts => resourceManager.GetString("StatementsAndAccounts");
        /// <summary>
        /// This key and the next two keep their capitals and underscores and follow
        /// StatementsAndAccounts because the '_' after 'statement' sorts past the 's'. Among the
        /// three, 'top' precedes 'type' since 'o' comes before 'y'.
        /// </summary>
        public static string STATEMENT_TOP_LEVEL_DIMENSION_CANNOT_BE_THE_SAME_AS_ANY_EXISTING_DATABASE_DIMENSION_NAME => resourceManager.GetString("STATEMENT_TOP_LEVEL_DIMENSION_CANNOT_BE_THE_SAME_AS_ANY_EXISTING_DATABASE_DIMENSION_NAME");
        public static string STATEMENT_TOP_LEVEL_DIMENSION_CANNOT_BE_THE_SAME_AS_RECENTLY_DELETED_STATEMENT_TLD => resourceManager.GetString("STATEMENT_TOP_LEVEL_DIMENSION_CANNOT_BE_THE_SAME_AS_RECENTLY_DELETED_STATEMENT_TLD");
        public static string STATEMENT_TYPE_MUST_BE_BALANCE_SHEET_CASH_FLOW_PROFIT_AND_LOSS_OR_TRIAL_BALANCE => resourceManager.GetString("STATEMENT_TYPE_MUST_BE_BALANCE_SHEET_CASH_FLOW_PROFIT_AND_LOSS_OR_TRIAL_BALANCE");
        public static string Statistical => resourceManager.GetString("Statistical");
        public static string Status => resourceManager.GetString("Status");
        public static string Stop => resourceManager.GetString("Stop");
        public static string StraightLines => resourceManager.GetString("StraightLines");
        public static string Stream => resourceManager.GetString("Stream");
        public static string StreamCount => resourceManager.GetString("StreamCount");
        public static string StreamDoesNotExist => resourceManager.GetString("StreamDoesNotExist");
        public static string StreamParentheses => resourceManager.GetString("StreamParentheses");
        public static string StreamProperties => resourceManager.GetString("StreamProperties");
        public static string Streams => resourceManager.GetString("Streams");
        /// <summary>
        /// Stream_Hidden and Stream_Visible follow Streams, not Stream, since the underscore sorts
        /// after the 's'. Street then follows them because 'strea' precedes 'stree'.
        /// </summary>
        public static string Stream_Hidden => resourceManager.GetString("Stream_Hidden");
        public static string Stream_Visible => resourceManager.GetString("Stream_Visible");
        public static string Street => resourceManager.GetString("Street");
        public static string Style => resourceManager.GetString("Style");
        /// <summary>
        /// SubdatabaseSetToNone comes before SubdatabaseSetTo_ because the letter 'n' sorts ahead
        /// of '_'. Sub_Database and Sub_Databases further down carry an underscore after 'Sub' and
        /// sort after Subtract for the same reason.
        /// </summary>
        public static string SubdatabaseSetToNone => resourceManager.GetString("SubdatabaseSetToNone");
        public static string SubdatabaseSetTo_ => resourceManager.GetString("SubdatabaseSetTo_");
        public static string Subject => resourceManager.GetString("Subject");
        public static string Submit => resourceManager.GetString("Submit");
        public static string Submitted => resourceManager.GetString("Submitted");
        public static string SubmittedAt => resourceManager.GetString("SubmittedAt");
        public static string Submitting => resourceManager.GetString("Submitting");
        public static string Subscribe => resourceManager.GetString("Subscribe");
        public static string SubscribeID => resourceManager.GetString("SubscribeID");
        public static string SubscribeMeToThisAlert => resourceManager.GetString("SubscribeMeToThisAlert");
        public static string Subscription => resourceManager.GetString("Subscription");
        public static string SubscriptionEmail_DatabaseLastVerifiedText => resourceManager.GetString("SubscriptionEmail_DatabaseLastVerifiedText");
        /// <summary>
        /// The SubscriptionEmail_ScheduleText_* keys are separate lookups, and no code here chooses
        /// among them; selection happens wherever they are read. AlertDaily, AlertMonthly,
        /// AlertNoStatuses, AlertOnScheduledDatabaseBuild and AlertWeekly sort ahead of the plain
        /// Daily, Monthly, OnScheduledDatabaseBuild and Weekly forms because 'a' leads.
        /// </summary>
        public static string SubscriptionEmail_ScheduleText_AlertDaily => resourceManager.GetString("SubscriptionEmail_ScheduleText_AlertDaily");
        public static string SubscriptionEmail_ScheduleText_AlertMonthly => resourceManager.GetString("SubscriptionEmail_ScheduleText_AlertMonthly");
        public static string SubscriptionEmail_ScheduleText_AlertNoStatuses => resourceManager.GetString("SubscriptionEmail_ScheduleText_AlertNoStatuses");
        public static string SubscriptionEmail_ScheduleText_AlertOnScheduledDatabaseBuild => resourceManager.GetString("SubscriptionEmail_ScheduleText_AlertOnScheduledDatabaseBuild");
        public static string SubscriptionEmail_ScheduleText_AlertWeekly => resourceManager.GetString("SubscriptionEmail_ScheduleText_AlertWeekly");
        public static string SubscriptionEmail_ScheduleText_Daily => resourceManager.GetString("SubscriptionEmail_ScheduleText_Daily");
        public static string SubscriptionEmail_ScheduleText_Monthly => resourceManager.GetString("SubscriptionEmail_ScheduleText_Monthly");
        public static string SubscriptionEmail_ScheduleText_OnScheduledDatabaseBuild => resourceManager.GetString("SubscriptionEmail_ScheduleText_OnScheduledDatabaseBuild");
        public static string SubscriptionEmail_ScheduleText_Weekly => resourceManager.GetString("SubscriptionEmail_ScheduleText_Weekly");
        public static string SubscriptionEmail_UnsubscribeText => resourceManager.GetString("SubscriptionEmail_UnsubscribeText");
        public static string SubscriptionForm_AlertWillAlwaysBeSent => resourceManager.GetString("SubscriptionForm_AlertWillAlwaysBeSent");
        public static string SubscriptionHasBeenQueuedForSending => resourceManager.GetString("SubscriptionHasBeenQueuedForSending");
        public static string SubscriptionHasBeenQueuedForSendingTo_ => resourceManager.GetString("SubscriptionHasBeenQueuedForSendingTo_");
        public static string SubscriptionIsAlwaysSent_OnScheduledDatabaseBuild => resourceManager.GetString("SubscriptionIsAlwaysSent_OnScheduledDatabaseBuild");
        public static string SubscriptionLogs => resourceManager.GetString("SubscriptionLogs");
        public static string Subscriptions => resourceManager.GetString("Subscriptions");
        public static string SubscriptionSavedSuccessfully => resourceManager.GetString("SubscriptionSavedSuccessfully");
        /// <summary>
        /// SUBSCRIPTION_MUST_BE_UNIQUE falls between SubscriptionSavedSuccessfully and the
        /// Subscription_Schedule_* keys. The '_' after 'subscription' sorts past 's', and then 'm'
        /// precedes 's'. SUBSCRIPTION_TEST_ALREADY_RUNNING_FOR_THIS_ENTITY_AND_USER lands after
        /// Subscription_SuppressOnEmptyResult because 'su' precedes 'te'.
        /// </summary>
        public static string SUBSCRIPTION_MUST_BE_UNIQUE => resourceManager.GetString("SUBSCRIPTION_MUST_BE_UNIQUE");
        public static string Subscription_Schedule_Frequency_AlertOnlyOn => resourceManager.GetString("Subscription_Schedule_Frequency_AlertOnlyOn");
        public static string Subscription_Schedule_Frequency_DailyShort => resourceManager.GetString("Subscription_Schedule_Frequency_DailyShort");
        public static string Subscription_Schedule_Frequency_MonthlyShort => resourceManager.GetString("Subscription_Schedule_Frequency_MonthlyShort");
        public static string Subscription_Schedule_Frequency_OnScheduledDatabaseBuildShort => resourceManager.GetString("Subscription_Schedule_Frequency_OnScheduledDatabaseBuildShort");
        public static string Subscription_SuppressOnEmptyResult => resourceManager.GetString("Subscription_SuppressOnEmptyResult");
        public static string SUBSCRIPTION_TEST_ALREADY_RUNNING_FOR_THIS_ENTITY_AND_USER => resourceManager.GetString("SUBSCRIPTION_TEST_ALREADY_RUNNING_FOR_THIS_ENTITY_AND_USER");
        public static string Subtitle => resourceManager.GetString("Subtitle");
        public static string Subtotals => resourceManager.GetString("Subtotals");
        public static string Subtract => resourceManager.GetString("Subtract");
        public static string Sub_Database => resourceManager.GetString("Sub_Database");
        public static string Sub_Databases => resourceManager.GetString("Sub_Databases");
        public static string Success => resourceManager.GetString("Success");
        public static string Successful => resourceManager.GetString("Successful");
        public static string SuccessfullyCloned => resourceManager.GetString("SuccessfullyCloned");
        public static string SuccessfullyCloned_Rules => resourceManager.GetString("SuccessfullyCloned_Rules");
        public static string SuccessfullyConverted => resourceManager.GetString("SuccessfullyConverted");
        public static string SuccessfullyDeleted => resourceManager.GetString("SuccessfullyDeleted");
        public static string SuccessfullyDeletedResults => resourceManager.GetString("SuccessfullyDeletedResults");
        public static string SuccessfullyDeleted_Rules => resourceManager.GetString("SuccessfullyDeleted_Rules");
        public static string SuccessfullyEdited_Rules => resourceManager.GetString("SuccessfullyEdited_Rules");
        public static string SuccessfullyPostedResults => resourceManager.GetString("SuccessfullyPostedResults");
        public static string SuccessfullyRemovedExternalLinks => resourceManager.GetString("SuccessfullyRemovedExternalLinks");
        public static string SuccessfullyRenamed => resourceManager.GetString("SuccessfullyRenamed");
        public static string SuccessfullyRestored => resourceManager.GetString("SuccessfullyRestored");
        public static string SuccessfullySaved => resourceManager.GetString("SuccessfullySaved");
        public static string SuccessfullyShared => resourceManager.GetString("SuccessfullyShared");
        public static string SuccessfullySharedEntity => resourceManager.GetString("SuccessfullySharedEntity");
        public static string SuccessfullyUnsubscribed => resourceManager.GetString("SuccessfullyUnsubscribed");
        public static string SuccessfullyUpdatedDetails => resourceManager.GetString("SuccessfullyUpdatedDetails");
        public static string Suffix => resourceManager.GetString("Suffix");
        public static string SuffixCannotContainAPipe => resourceManager.GetString("SuffixCannotContainAPipe");
        public static string SuffixColon => resourceManager.GetString("SuffixColon");
        public static string Suggested => resourceManager.GetString("Suggested");
        public static string Sum => resourceManager.GetString("Sum");
        public static string Summary => resourceManager.GetString("Summary");
        public static string SummaryDoesNotSupportMoreThanOneMeasure => resourceManager.GetString("SummaryDoesNotSupportMoreThanOneMeasure");
        public static string SummaryDoesNotSupportThisSummaryType => resourceManager.GetString("SummaryDoesNotSupportThisSummaryType");
        public static string SummaryMoving => resourceManager.GetString("SummaryMoving");
        public static string SummaryOnlySupportsOneMeasure => resourceManager.GetString("SummaryOnlySupportsOneMeasure");
        public static string SummaryOnlySupportsOneVarianceStream => resourceManager.GetString("SummaryOnlySupportsOneVarianceStream");
        public static string SummaryPeriod => resourceManager.GetString("SummaryPeriod");
        public static string SummarySQL => resourceManager.GetString("SummarySQL");
        public static string SummaryStream => resourceManager.GetString("SummaryStream");
        public static string SummaryTotal => resourceManager.GetString("SummaryTotal");
        public static string SummaryType => resourceManager.GetString("SummaryType");
        public static string SummaryXML => resourceManager.GetString("SummaryXML");
        /// <summary>
        /// SumTotal follows every Summary* key because 'summ' precedes 'sumt'.
        /// SUM_OF_VALUES_MUST_BE_EQUAL_TO then follows SumTotal since the underscore after 'sum'
        /// sorts past 't'.
        /// </summary>
        public static string SumTotal => resourceManager.GetString("SumTotal");
        public static string SUM_OF_VALUES_MUST_BE_EQUAL_TO => resourceManager.GetString("SUM_OF_VALUES_MUST_BE_EQUAL_TO");
        public static string Sunday => resourceManager.GetString("Sunday");
        public static string SuppliedVersionIsTheSameAsTheInstalledVersion => resourceManager.GetString("SuppliedVersionIsTheSameAsTheInstalledVersion");
        public static string SupplyThisInformationToTheIdentityProvider => resourceManager.GetString("SupplyThisInformationToTheIdentityProvider");
        public static string Support => resourceManager.GetString("Support");
        public static string SuppressEmptyDimensionsAndStreams => resourceManager.GetString("SuppressEmptyDimensionsAndStreams");
        public static string Survey => resourceManager.GetString("Survey");
        public static string SurveyOptionAdHocAnalysis => resourceManager.GetString("SurveyOptionAdHocAnalysis");
        public static string SurveyOptionCreatingChart => resourceManager.GetString("SurveyOptionCreatingChart");
        public static string SurveyOptionFormattingPresentation => resourceManager.GetString("SurveyOptionFormattingPresentation");
        public static string SurveyOptionFormattingReport => resourceManager.GetString("SurveyOptionFormattingReport");
        public static string SurveyOptionImportingFromTool => resourceManager.GetString("SurveyOptionImportingFromTool");
        public static string SurveyOptionOther => resourceManager.GetString("SurveyOptionOther");
        public static string Suspended => resourceManager.GetString("Suspended");
        public static string Sync => resourceManager.GetString("Sync");
        /// <summary>
        /// SyncClientLogDoesNotExist stays ahead of the SyncClientObsolete* family because 'l'
        /// precedes 'o'. It is the last plain lookup before the one branded Sync entry.
        /// </summary>
        public static string SyncClientLogDoesNotExist => resourceManager.GetString("SyncClientLogDoesNotExist");
        /// <summary>
        /// This is the only part of the three-part obsolete-version text that swaps in the brand
        /// name. Any "Dorlavex" that appears in part two or part three is shown unchanged. Keep the
        /// product name in part one if the joined message has to carry the brand.
        /// </summary>
        public static string SyncClientObsoleteVersionDetails_PartOne => resourceManager.GetString("SyncClientObsoleteVersionDetails_PartOne").Replace("Dorlavex", brand.Core.Name);
        /// <summary>
        /// PartThree precedes PartTwo only because 'th' sorts before 'tw'. The three parts are
        /// independent lookups and nothing in this class joins them, so the order they are shown in
        /// is decided where they are read.
        /// </summary>
        public static string SyncClientObsoleteVersionDetails_PartThree => resourceManager.GetString("SyncClientObsoleteVersionDetails_PartThree");
        public static string SyncClientObsoleteVersionDetails_PartTwo => resourceManager.GetString("SyncClientObsoleteVersionDetails_PartTwo");
        public static string SyncCLientObsoleteVersionsUsed => resourceManager.GetString("SyncCLientObsoleteVersionsUsed");
        /// <summary>
        /// SyncClientObsoleteVersionUsage follows SyncCLientObsoleteVersionsUsed: with case
        /// ignored, the shared stem ends at 'version', and 's' precedes 'u'.
        /// SyncClientObsoleteVersionWarning comes next because 'u' precedes 'w'. Each literal goes
        /// to the lookup with exactly the casing shown.
        /// </summary>
        public static string SyncClientObsoleteVersionUsage => resourceManager.GetString("SyncClientObsoleteVersionUsage");
        public static string SyncClientObsoleteVersionWarning => resourceManager.GetString("SyncClientObsoleteVersionWarning");
        public static string SyncClientSupportedVersion => resourceManager.GetString("SyncClientSupportedVersion");
        /// <summary>
        /// SyncClient_File, SyncClient_Spreadsheet and SyncClient_SQL come after
        /// SyncClientSupportedVersion because the underscore after 'syncclient' sorts past every
        /// letter. Among themselves, 'f', 'sp' and 'sq' set the order.
        /// </summary>
        public static string SyncClient_File => resourceManager.GetString("SyncClient_File");
        public static string SyncClient_Spreadsheet => resourceManager.GetString("SyncClient_Spreadsheet");
        public static string SyncClient_SQL => resourceManager.GetString("SyncClient_SQL");
        public static string SyncData => resourceManager.GetString("SyncData");
        public static string SyncFailure => resourceManager.GetString("SyncFailure");
        public static string SyncFile => resourceManager.GetString("SyncFile");
        /// <summary>
        /// Syncing sits between SyncFile and SyncInProgress: 'syncf' precedes 'synci', and
        /// 'syncing' precedes 'syncinp' because 'g' precedes 'p'.
        /// </summary>
        public static string Syncing => resourceManager.GetString("Syncing");
        public static string SyncInProgress => resourceManager.GetString("SyncInProgress");
        public static string SyncItem => resourceManager.GetString("SyncItem");
        public static string SyncItemContainsInvalidMoments => resourceManager.GetString("SyncItemContainsInvalidMoments");
        public static string SyncItemIsRequired => resourceManager.GetString("SyncItemIsRequired");
        public static string SyncItemStatus => resourceManager.GetString("SyncItemStatus");
        public static string SyncLogs => resourceManager.GetString("SyncLogs");
        public static string SyncNow => resourceManager.GetString("SyncNow");
        /// <summary>
        /// SyncPending closes the range ShowTotalsAsAverage to SyncPending. By the order used
        /// throughout, a key that sorts outside that range does not belong in this region.
        /// </summary>
        public static string SyncPending => resourceManager.GetString("SyncPending");
        #endregion
    }
}
