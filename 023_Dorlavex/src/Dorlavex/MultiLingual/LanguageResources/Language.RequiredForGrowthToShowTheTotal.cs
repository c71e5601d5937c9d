/*
 * Serves user-facing text as read-only static properties of the partial Language class. Each
 * getter passes a literal key to the shared resourceManager field and returns what the lookup
 * yields. Nothing is stored between reads, so every access performs a new lookup and reflects the
 * state of resourceManager at that moment. A few getters then rewrite the looked-up text with the
 * current brand.Core.Name: most replace a "{{brand}}" token, and one replaces a literal word. All
 * other getters return the text unchanged, so any counts, names or dates a message needs must be
 * combined with it by the caller. The getters do not call one another, and they share only the
 * resourceManager and brand fields.
 */
using System;
using System.Resources;
using Dorlavex.Branding;

namespace Dorlavex.MultiLingual.LanguageResources
{
    public static partial class Language
    {
        /// <summary>
        /// Every getter in this class has the shape shown here: one GetString call with a string
        /// literal as the key, and that literal matches the property name exactly. The literal, not
        /// the property name, decides which entry is read. Renaming only the property leaves the
        /// lookup unchanged, and renaming only the stored entry leaves this literal pointing at a
        /// key that no longer exists. All-caps keys like this one are passed exactly as written,
        /// underscores included.
        /// </summary>
        public static string REQUIRED_FOR_GROWTH_BRACKETS {
            get {
                // Nothing is added around the lookup: there is no fallback text, trimming or
                // formatting. Whatever GetString yields for this key, including null, goes
                // straight to the caller.
                return resourceManager.GetString("REQUIRED_FOR_GROWTH_BRACKETS");
            }
        }

        public static string REQUIRED_FOR_PERCENTAGE_BRACKETS {
            get {
                return resourceManager.GetString("REQUIRED_FOR_PERCENTAGE_BRACKETS");
            }
        }

        /// <summary>
        /// The spelling "LICENCE" belongs to the key. A stored entry spelled any other way would
        /// not be the one this literal reads.
        /// </summary>
        public static string REQUIRED_IF_SETTING_LICENCE {
            get {
                return resourceManager.GetString("REQUIRED_IF_SETTING_LICENCE");
            }
        }

        public static string REQUIRED_PROPERTY {
            get {
                return resourceManager.GetString("REQUIRED_PROPERTY");
            }
        }

        public static string Reset {
            get {
                return resourceManager.GetString("Reset");
            }
        }

        /// <summary>
        /// Reset, ResetPassword and ResetYourPassword are three separate entries read by three
        /// separate lookups. They share no text, so editing one wording leaves the other two as
        /// they were, and each language needs all three.
        /// </summary>
        public static string ResetPassword {
            get {
                return resourceManager.GetString("ResetPassword");
            }
        }

        public static string ResetYourPassword {
            get {
                return resourceManager.GetString("ResetYourPassword");
            }
        }

        public static string ResourceCenter {
            get {
                return resourceManager.GetString("ResourceCenter");
            }
        }

        public static string Resources {
            get {
                return resourceManager.GetString("Resources");
            }
        }

        public static string Restore {
            get {
                return resourceManager.GetString("Restore");
            }
        }

        public static string Restriction {
            get {
                return resourceManager.GetString("Restriction");
            }
        }

        public static string RestrictionAndPeriod {
            get {
                return resourceManager.GetString("RestrictionAndPeriod");
            }
        }

        /// <summary>
        /// The getter enforces no length. The figure 4000 appears only in the key and in the stored
        /// message, so a limit applied anywhere else must be kept in step with this text by hand.
        /// </summary>
        public static string RestrictionLengthCanNotBeGreaterThan4000Characters {
            get {
                return resourceManager.GetString("RestrictionLengthCanNotBeGreaterThan4000Characters");
            }
        }

        /// <summary>
        /// Like every getter in this class whose name ends in an underscore, this one returns the
        /// stored text with nothing inserted. Any value meant to follow or fill the message must be
        /// combined by the caller.
        /// </summary>
        public static string RestrictionOn_ {
            get {
                return resourceManager.GetString("RestrictionOn_");
            }
        }

        public static string Restrictions {
            get {
                return resourceManager.GetString("Restrictions");
            }
        }

        /// <summary>
        /// The getter only supplies the message. It checks nothing about whether a rebate has been
        /// saved, and the same holds for RowsCannotBeCreatedUntilTheRebateIsSaved further down.
        /// </summary>
        public static string RestrictionsCannotBeCreatedUntilTheRebateIsSaved {
            get {
                return resourceManager.GetString("RestrictionsCannotBeCreatedUntilTheRebateIsSaved");
            }
        }

        public static string RestrictionSource {
            get {
                return resourceManager.GetString("RestrictionSource");
            }
        }

        public static string Result {
            get {
                return resourceManager.GetString("Result");
            }
        }

        public static string Results {
            get {
                return resourceManager.GetString("Results");
            }
        }

        public static string ResultsAndForecast {
            get {
                return resourceManager.GetString("ResultsAndForecast");
            }
        }

        /// <summary>
        /// No row count is read or inserted here. The returned text is the same for any limit, so
        /// the caller has to add the actual number if the message is to show one.
        /// </summary>
        public static string ResultsAreLimitedToNRows {
            get {
                return resourceManager.GetString("ResultsAreLimitedToNRows");
            }
        }

        /// <summary>
        /// The getter supplies the notice only and filters no values. Whatever restricts results to
        /// positive values is separate from this text and must be kept consistent with it.
        /// </summary>
        public static string ResultsHaveBeenLimitedToPositiveValuesOnly {
            get {
                return resourceManager.GetString("ResultsHaveBeenLimitedToPositiveValuesOnly");
            }
        }

        public static string ResultsOnly {
            get {
                return resourceManager.GetString("ResultsOnly");
            }
        }

        public static string RetainedEarnings {
            get {
                return resourceManager.GetString("RetainedEarnings");
            }
        }

        public static string RetainedEarningsAccount {
            get {
                return resourceManager.GetString("RetainedEarningsAccount");
            }
        }

        public static string RetainedEarningsCode {
            get {
                return resourceManager.GetString("RetainedEarningsCode");
            }
        }

        public static string RetainedEarningsCodeSuccessfullySaved {
            get {
                return resourceManager.GetString("RetainedEarningsCodeSuccessfullySaved");
            }
        }

        public static string RetainedEarningsMapping {
            get {
                return resourceManager.GetString("RetainedEarningsMapping");
            }
        }

        public static string RetentionDays {
            get {
                return resourceManager.GetString("RetentionDays");
            }
        }

        public static string Retrospective {
            get {
                return resourceManager.GetString("Retrospective");
            }
        }

        /// <summary>
        /// This is message text only, and no rate selection or calculation takes place here.
        /// Changing how rates are applied elsewhere does not change this wording, and changing the
        /// wording does not change the behaviour.
        /// </summary>
        public static string RetrospectiveTheHighestEligibleRateApplyingToTheFullAmount {
            get {
                return resourceManager.GetString("RetrospectiveTheHighestEligibleRateApplyingToTheFullAmount");
            }
        }

        public static string ReturnToProjects {
            get {
                return resourceManager.GetString("ReturnToProjects");
            }
        }

        public static string RevenueRow {
            get {
                return resourceManager.GetString("RevenueRow");
            }
        }

        /// <summary>
        /// RevenueRow and REVENUE_ROW_NOT_SPECIFIED are separate keys with different casing styles.
        /// Each is looked up independently, so neither falls back to the other.
        /// </summary>
        public static string REVENUE_ROW_NOT_SPECIFIED {
            get {
                return resourceManager.GetString("REVENUE_ROW_NOT_SPECIFIED");
            }
        }

        /// <summary>
        /// The getter returns the text unchanged and appends no question mark or other punctuation.
        /// SAMLAuthenticated_Q and Secured_Q behave the same way.
        /// </summary>
        public static string Reversed_Q {
            get {
                return resourceManager.GetString("Reversed_Q");
            }
        }

        public static string ReverseSign {
            get {
                return resourceManager.GetString("ReverseSign");
            }
        }

        public static string Revert {
            get {
                return resourceManager.GetString("Revert");
            }
        }

        /// <summary>
        /// No version number is inserted. RevertFromVersionDated_ below likewise inserts no date,
        /// so any version or date shown with these messages is formatted and joined by the caller.
        /// </summary>
        public static string RevertedToVersion_ {
            get {
                return resourceManager.GetString("RevertedToVersion_");
            }
        }

        /// <summary>
        /// RevertFailed and RevertSuccessful are independent lookups. Showing one or the other is
        /// the caller's decision, and nothing here reports the outcome of a revert.
        /// </summary>
        public static string RevertFailed {
            get {
                return resourceManager.GetString("RevertFailed");
            }
        }

        public static string RevertFromVersionDated_ {
            get {
                return resourceManager.GetString("RevertFromVersionDated_");
            }
        }

        public static string RevertSuccessful {
            get {
                return resourceManager.GetString("RevertSuccessful");
            }
        }

        public static string RevertToCustom {
            get {
                return resourceManager.GetString("RevertToCustom");
            }
        }

        public static string RevertToLayout {
            get {
                return resourceManager.GetString("RevertToLayout");
            }
        }

        public static string Right {
            get {
                return resourceManager.GetString("Right");
            }
        }

        public static string RingSummary {
            get {
                return resourceManager.GetString("RingSummary");
            }
        }

        /// <summary>
        /// This entry and RingSummaryOnlySupportsOneMeasure are two distinct keys. Editing the text
        /// of one does not affect the other, so callers that show either must be updated separately
        /// if the wording has to match.
        /// </summary>
        public static string RingSummaryDoesNotSupportMoreThanOneMeasure {
            get {
                return resourceManager.GetString("RingSummaryDoesNotSupportMoreThanOneMeasure");
            }
        }

        public static string RingSummaryDoesNotSupportThisSummaryType {
            get {
                return resourceManager.GetString("RingSummaryDoesNotSupportThisSummaryType");
            }
        }

        public static string RingSummaryOnlySupportsOneMeasure {
            get {
                return resourceManager.GetString("RingSummaryOnlySupportsOneMeasure");
            }
        }

        /// <summary>
        /// The getter returns the text only. It does not count variance streams or measures, so the
        /// rule the message states is enforced, if at all, outside this property.
        /// </summary>
        public static string RingSummaryOnlySupportsOneVarianceStream {
            get {
                return resourceManager.GetString("RingSummaryOnlySupportsOneVarianceStream");
            }
        }

        /// <summary>
        /// The 12 appears only in the key and the stored text. The getter computes no period, so a
        /// rolling window of another length would need its own entry.
        /// </summary>
        public static string Rolling12Months {
            get {
                return resourceManager.GetString("Rolling12Months");
            }
        }

        public static string RollingHistory {
            get {
                return resourceManager.GetString("RollingHistory");
            }
        }

        public static string RosyBright {
            get {
                return resourceManager.GetString("RosyBright");
            }
        }

        public static string RosyNeutral {
            get {
                return resourceManager.GetString("RosyNeutral");
            }
        }

        public static string RoundingDigits {
            get {
                return resourceManager.GetString("RoundingDigits");
            }
        }

        public static string RowCount {
            get {
                return resourceManager.GetString("RowCount");
            }
        }

        public static string RowCountUnavailable {
            get {
                return resourceManager.GetString("RowCountUnavailable");
            }
        }

        /// <summary>
        /// Neither count is inserted by the getter. The caller must supply both numbers in whatever
        /// way the stored text expects, because the text comes back exactly as stored.
        /// </summary>
        public static string RowCountXOfY {
            get {
                return resourceManager.GetString("RowCountXOfY");
            }
        }

        public static string RowGroups {
            get {
                return resourceManager.GetString("RowGroups");
            }
        }

        public static string RowGroupTotals {
            get {
                return resourceManager.GetString("RowGroupTotals");
            }
        }

        public static string Rows {
            get {
                return resourceManager.GetString("Rows");
            }
        }

        /// <summary>
        /// This is message text only. The getter checks nothing about the rebate's saved state
        /// before returning.
        /// </summary>
        public static string RowsCannotBeCreatedUntilTheRebateIsSaved {
            get {
                return resourceManager.GetString("RowsCannotBeCreatedUntilTheRebateIsSaved");
            }
        }

        public static string RowsPerSync {
            get {
                return resourceManager.GetString("RowsPerSync");
            }
        }

        public static string Rule {
            get {
                return resourceManager.GetString("Rule");
            }
        }

        /// <summary>
        /// The getter checks no transactions. It returns the message text, and deciding when a rule
        /// may be edited happens apart from this property.
        /// </summary>
        public static string RuleCannotBeEditedAsItHasPostedTransactions {
            get {
                return resourceManager.GetString("RuleCannotBeEditedAsItHasPostedTransactions");
            }
        }

        public static string RuleCloneFailed {
            get {
                return resourceManager.GetString("RuleCloneFailed");
            }
        }

        public static string RuleCount {
            get {
                return resourceManager.GetString("RuleCount");
            }
        }

        public static string RuleDeletionFailed {
            get {
                return resourceManager.GetString("RuleDeletionFailed");
            }
        }

        public static string RuleEditingFailed {
            get {
                return resourceManager.GetString("RuleEditingFailed");
            }
        }

        public static string RuleInvalid {
            get {
                return resourceManager.GetString("RuleInvalid");
            }
        }

        /// <summary>
        /// RuleInvalid, RuleInvalidMessage and RuleInvalidSectionsMessage are three separate
        /// entries. Each is read by its own lookup with no shared text between them.
        /// </summary>
        public static string RuleInvalidMessage {
            get {
                return resourceManager.GetString("RuleInvalidMessage");
            }
        }

        public static string RuleInvalidSectionsMessage {
            get {
                return resourceManager.GetString("RuleInvalidSectionsMessage");
            }
        }

        public static string RuleManagement {
            get {
                return resourceManager.GetString("RuleManagement");
            }
        }

        public static string RuleName {
            get {
                return resourceManager.GetString("RuleName");
            }
        }

        /// <summary>
        /// RuleName and RuleName_ are distinct keys. Dropping or adding the trailing underscore in
        /// the literal reads a different stored entry.
        /// </summary>
        public static string RuleName_ {
            get {
                return resourceManager.GetString("RuleName_");
            }
        }

        public static string RuleNotFound {
            get {
                return resourceManager.GetString("RuleNotFound");
            }
        }

        public static string RuleNotFoundMessage {
            get {
                return resourceManager.GetString("RuleNotFoundMessage");
            }
        }

        public static string Rules {
            get {
                return resourceManager.GetString("Rules");
            }
        }

        public static string RulesLastCalculated_ {
            get {
                return resourceManager.GetString("RulesLastCalculated_");
            }
        }

        public static string RuleStartDate {
            get {
                return resourceManager.GetString("RuleStartDate");
            }
        }

        public static string RuleTypesColon {
            get {
                return resourceManager.GetString("RuleTypesColon");
            }
        }

        /// <summary>
        /// RULE_DOES_NOT_EXIST and RuleNotFound are separate entries. A caller choosing between
        /// them gets whichever text is stored under that exact key.
        /// </summary>
        public static string RULE_DOES_NOT_EXIST {
            get {
                return resourceManager.GetString("RULE_DOES_NOT_EXIST");
            }
        }

        public static string RULE_TYPE_CANNOT_BE_CHANGED {
            get {
                return resourceManager.GetString("RULE_TYPE_CANNOT_BE_CHANGED");
            }
        }

        public static string RULE_TYPE_IS_NOT_ENABLED {
            get {
                return resourceManager.GetString("RULE_TYPE_IS_NOT_ENABLED");
            }
        }

        /// <summary>
        /// The getter compares no dates. It only returns the text to show when some other code has
        /// found the end of a validity range earlier than its start.
        /// </summary>
        public static string RULE_VALID_TO_BEFORE_VALID_FROM {
            get {
                return resourceManager.GetString("RULE_VALID_TO_BEFORE_VALID_FROM");
            }
        }

        public static string Run {
            get {
                return resourceManager.GetString("Run");
            }
        }

        public static string RunAs {
            get {
                return resourceManager.GetString("RunAs");
            }
        }

        public static string RunAsUserDoesNotExist {
            get {
                return resourceManager.GetString("RunAsUserDoesNotExist");
            }
        }

        public static string RunFailed {
            get {
                return resourceManager.GetString("RunFailed");
            }
        }

        public static string RunHistory {
            get {
                return resourceManager.GetString("RunHistory");
            }
        }

        public static string Running {
            get {
                return resourceManager.GetString("Running");
            }
        }

        public static string RunningConnector {
            get {
                return resourceManager.GetString("RunningConnector");
            }
        }

        public static string RunWithDebug {
            get {
                return resourceManager.GetString("RunWithDebug");
            }
        }

        /// <summary>
        /// Run and Run_ are separate keys, so the two properties can return different text even
        /// though their names differ only by the underscore.
        /// </summary>
        public static string Run_ {
            get {
                return resourceManager.GetString("Run_");
            }
        }

        public static string SalesOnly {
            get {
                return resourceManager.GetString("SalesOnly");
            }
        }

        public static string SAML {
            get {
                return resourceManager.GetString("SAML");
            }
        }

        public static string SAMLAuthenticated_Q {
            get {
                return resourceManager.GetString("SAMLAuthenticated_Q");
            }
        }

        /// <summary>
        /// The getter changes no account behaviour. It returns the notice, and the matching
        /// behaviour for SAML users lives apart from this text.
        /// </summary>
        public static string SAMLUserPasswordsWillNotBeResettable {
            get {
                return resourceManager.GetString("SAMLUserPasswordsWillNotBeResettable");
            }
        }

        public static string SAMLUsersWillOnlyBeAbleToSignInUsingSAML {
            get {
                return resourceManager.GetString("SAMLUsersWillOnlyBeAbleToSignInUsingSAML");
            }
        }

        /// <summary>
        /// Day and month names here come from the stored entries, not from the platform's culture
        /// date-format data. For example, Saturday, Sep and September follow whatever text the
        /// resource entries hold.
        /// </summary>
        public static string Saturday {
            get {
                return resourceManager.GetString("Saturday");
            }
        }

        public static string Save {
            get {
                return resourceManager.GetString("Save");
            }
        }

        public static string SaveAndApply {
            get {
                return resourceManager.GetString("SaveAndApply");
            }
        }

        /// <summary>
        /// SaveAndClose, SaveAndCloseSentenceCase and Save_and_close are three independent entries.
        /// No case conversion links them, so each language must supply all three.
        /// </summary>
        public static string SaveAndClose {
            get {
                return resourceManager.GetString("SaveAndClose");
            }
        }

        public static string SaveAndCloseSentenceCase {
            get {
                return resourceManager.GetString("SaveAndCloseSentenceCase");
            }
        }

        public static string SaveAndNew {
            get {
                return resourceManager.GetString("SaveAndNew");
            }
        }

        public static string SaveAndOpen {
            get {
                return resourceManager.GetString("SaveAndOpen");
            }
        }

        public static string SaveAndRun {
            get {
                return resourceManager.GetString("SaveAndRun");
            }
        }

        public static string SaveAsFavourite {
            get {
                return resourceManager.GetString("SaveAsFavourite");
            }
        }

        /// <summary>
        /// This is a separate key from SaveAsFavourite. The getter applies no case change of its
        /// own, so the stored entry alone decides how this variant reads.
        /// </summary>
        public static string SaveAsFavourite_LC {
            get {
                return resourceManager.GetString("SaveAsFavourite_LC");
            }
        }

        public static string SaveAsNewFavourite {
            get {
                return resourceManager.GetString("SaveAsNewFavourite");
            }
        }

        public static string SaveAsNewLayout {
            get {
                return resourceManager.GetString("SaveAsNewLayout");
            }
        }

        public static string SaveChanges {
            get {
                return resourceManager.GetString("SaveChanges");
            }
        }

        public static string SaveChangesToLayout {
            get {
                return resourceManager.GetString("SaveChangesToLayout");
            }
        }

        public static string SaveColumnLayout {
            get {
                return resourceManager.GetString("SaveColumnLayout");
            }
        }

        public static string SaveColumnLayoutMessage {
            get {
                return resourceManager.GetString("SaveColumnLayoutMessage");
            }
        }

        /// <summary>
        /// No layout name is inserted. The stored message comes back unchanged, and the caller adds
        /// any name it wants to show.
        /// </summary>
        public static string SaveColumnLayoutSameNameMessage {
            get {
                return resourceManager.GetString("SaveColumnLayoutSameNameMessage");
            }
        }

        public static string SaveCustomPeriod {
            get {
                return resourceManager.GetString("SaveCustomPeriod");
            }
        }

        public static string Saved {
            get {
                return resourceManager.GetString("Saved");
            }
        }

        public static string SaveDashboard {
            get {
                return resourceManager.GetString("SaveDashboard");
            }
        }

        public static string SaveDraft {
            get {
                return resourceManager.GetString("SaveDraft");
            }
        }

        /// <summary>
        /// Saved and Saved_FullStop are separate entries. The code adds or strips no punctuation,
        /// so the difference between them lies only in the stored text.
        /// </summary>
        public static string Saved_FullStop {
            get {
                return resourceManager.GetString("Saved_FullStop");
            }
        }

        public static string SaveFailed {
            get {
                return resourceManager.GetString("SaveFailed");
            }
        }

        public static string SaveFavourite {
            get {
                return resourceManager.GetString("SaveFavourite");
            }
        }

        public static string SaveUserDefinedPeriod {
            get {
                return resourceManager.GetString("SaveUserDefinedPeriod");
            }
        }

        public static string SaveWithoutComment {
            get {
                return resourceManager.GetString("SaveWithoutComment");
            }
        }

        public static string Save_and_close {
            get {
                return resourceManager.GetString("Save_and_close");
            }
        }

        public static string Saving {
            get {
                return resourceManager.GetString("Saving");
            }
        }

        public static string Scalar {
            get {
                return resourceManager.GetString("Scalar");
            }
        }

        public static string Schedule {
            get {
                return resourceManager.GetString("Schedule");
            }
        }

        public static string Scheduled {
            get {
                return resourceManager.GetString("Scheduled");
            }
        }

        public static string ScheduledCalculation {
            get {
                return resourceManager.GetString("ScheduledCalculation");
            }
        }

        /// <summary>
        /// The getter detects nothing. It returns the message for a schedule loop and performs no
        /// check for one.
        /// </summary>
        public static string SCHEDULE_CONTAINS_A_LOOP {
            get {
                return resourceManager.GetString("SCHEDULE_CONTAINS_A_LOOP");
            }
        }

        public static string Script {
            get {
                return resourceManager.GetString("Script");
            }
        }

        public static string Scripts {
            get {
                return resourceManager.GetString("Scripts");
            }
        }

        /// <summary>
        /// No total is computed here. Any count the message refers to must be supplied by the
        /// caller alongside the returned text.
        /// </summary>
        public static string ScriptsEnabledTotal {
            get {
                return resourceManager.GetString("ScriptsEnabledTotal");
            }
        }

        public static string Search {
            get {
                return resourceManager.GetString("Search");
            }
        }

        /// <summary>
        /// This text is the only one shown that is branded by replacing the literal word "Dorlavex"
        /// rather than a "{{brand}}" token, so translations of it must keep that word spelled and
        /// cased exactly. For example, "Search Dorlavex" with a brand name of "Acme" becomes
        /// "Search Acme".
        /// </summary>
        public static string SearchDorlavex {
            get {
                // string.Replace is ordinal and case-sensitive, and it replaces every occurrence,
                // including ones inside longer words: "Dorlavexes" with a brand name of "Acme"
                // becomes "Acmees". The replacement is a single pass, so a brand name of "Dorlavex
                // Pro" yields "Search Dorlavex Pro" and is not rewritten again. A null brand name
                // is treated as empty, giving "Search ". If the lookup itself yields null, the
                // Replace call throws NullReferenceException.
                return resourceManager.GetString("SearchDorlavex").Replace("Dorlavex", brand.Core.Name);
            }
        }

        public static string SearchType {
            get {
                return resourceManager.GetString("SearchType");
            }
        }

        /// <summary>
        /// The getter validates no input. It returns the message to show when a search value is
        /// missing.
        /// </summary>
        public static string SearchValueIsRequired {
            get {
                return resourceManager.GetString("SearchValueIsRequired");
            }
        }

        public static string Seasonal {
            get {
                return resourceManager.GetString("Seasonal");
            }
        }

        public static string SeasonalCalendar {
            get {
                return resourceManager.GetString("SeasonalCalendar");
            }
        }

        public static string SeasonalCalendars {
            get {
                return resourceManager.GetString("SeasonalCalendars");
            }
        }

        /// <summary>
        /// SeasonalCalendarsEllipsis is a separate key from SeasonalCalendars. No ellipsis is
        /// appended in code, so the stored text alone carries it.
        /// </summary>
        public static string SeasonalCalendarsEllipsis {
            get {
                return resourceManager.GetString("SeasonalCalendarsEllipsis");
            }
        }

        public static string Second {
            get {
                return resourceManager.GetString("Second");
            }
        }

        public static string SecondaryValue {
            get {
                return resourceManager.GetString("SecondaryValue");
            }
        }

        /// <summary>
        /// The getter inspects no column names or types. The requirement it describes is checked,
        /// if at all, by whatever code shows this message.
        /// </summary>
        public static string SecondColumnShouldBeNamedStartAndBeOfTypeDateTime {
            get {
                return resourceManager.GetString("SecondColumnShouldBeNamedStartAndBeOfTypeDateTime");
            }
        }

        public static string SecondMostRecent {
            get {
                return resourceManager.GetString("SecondMostRecent");
            }
        }

        public static string Seconds {
            get {
                return resourceManager.GetString("Seconds");
            }
        }

        public static string Secured_Q {
            get {
                return resourceManager.GetString("Secured_Q");
            }
        }

        public static string SecurityLogs {
            get {
                return resourceManager.GetString("SecurityLogs");
            }
        }

        public static string Segment {
            get {
                return resourceManager.GetString("Segment");
            }
        }

        public static string Select {
            get {
                return resourceManager.GetString("Select");
            }
        }

        public static string SelectABasedOnDimension {
            get {
                return resourceManager.GetString("SelectABasedOnDimension");
            }
        }

        public static string SelectABasedOnItem {
            get {
                return resourceManager.GetString("SelectABasedOnItem");
            }
        }

        public static string SelectAColumn {
            get {
                return resourceManager.GetString("SelectAColumn");
            }
        }

        /// <summary>
        /// No file type is checked here. This prompt and
        /// SelectATXTFileContainingTheDetailsOfMomentsToBeImported below only return their stored
        /// text.
        /// </summary>
        public static string SelectACSVFileContainingTheDetailsOfUsersToBeImported {
            get {
                return resourceManager.GetString("SelectACSVFileContainingTheDetailsOfUsersToBeImported");
            }
        }

        public static string SelectAFile {
            get {
                return resourceManager.GetString("SelectAFile");
            }
        }

        public static string SelectAFileToUpload {
            get {
                return resourceManager.GetString("SelectAFileToUpload");
            }
        }

        public static string SelectAll {
            get {
                return resourceManager.GetString("SelectAll");
            }
        }

        /// <summary>
        /// SelectAll_LC and SelectAll are independent lookups, as are SelectNone and SelectNone_LC.
        /// The code derives neither text from the other.
        /// </summary>
        public static string SelectAll_LC {
            get {
                return resourceManager.GetString("SelectAll_LC");
            }
        }

        public static string SelectAParent {
            get {
                return resourceManager.GetString("SelectAParent");
            }
        }

        public static string SelectASource {
            get {
                return resourceManager.GetString("SelectASource");
            }
        }

        public static string SelectATXTFileContainingTheDetailsOfMomentsToBeImported {
            get {
                return resourceManager.GetString("SelectATXTFileContainingTheDetailsOfMomentsToBeImported");
            }
        }

        public static string SelectColumn {
            get {
                return resourceManager.GetString("SelectColumn");
            }
        }

        public static string SelectDatabaseDesignToCopyFrom {
            get {
                return resourceManager.GetString("SelectDatabaseDesignToCopyFrom");
            }
        }

        public static string SelectDataSource {
            get {
                return resourceManager.GetString("SelectDataSource");
            }
        }

        public static string Selected {
            get {
                return resourceManager.GetString("Selected");
            }
        }

        public static string SelectedUsers {
            get {
                return resourceManager.GetString("SelectedUsers");
            }
        }

        public static string SelectFileToUpload {
            get {
                return resourceManager.GetString("SelectFileToUpload");
            }
        }

        public static string SelectFolder {
            get {
                return resourceManager.GetString("SelectFolder");
            }
        }

        public static string SelectFromTheListAndCopy {
            get {
                return resourceManager.GetString("SelectFromTheListAndCopy");
            }
        }

        public static string SelectingARow {
            get {
                return resourceManager.GetString("SelectingARow");
            }
        }

        public static string Selection {
            get {
                return resourceManager.GetString("Selection");
            }
        }

        public static string Selections {
            get {
                return resourceManager.GetString("Selections");
            }
        }

        public static string SelectNone {
            get {
                return resourceManager.GetString("SelectNone");
            }
        }

        public static string SelectNone_LC {
            get {
                return resourceManager.GetString("SelectNone_LC");
            }
        }

        public static string SelectOneOptionBelow {
            get {
                return resourceManager.GetString("SelectOneOptionBelow");
            }
        }

        public static string SelectOrDragFileToUpload {
            get {
                return resourceManager.GetString("SelectOrDragFileToUpload");
            }
        }

        public static string SelectOrDropAFile {
            get {
                return resourceManager.GetString("SelectOrDropAFile");
            }
        }

        public static string SelectPeriod {
            get {
                return resourceManager.GetString("SelectPeriod");
            }
        }

        /// <summary>
        /// The getter chooses no singular or plural form. The stored text is returned the same way
        /// whatever number of values is involved.
        /// </summary>
        public static string SelectPropertyValue_s_ {
            get {
                return resourceManager.GetString("SelectPropertyValue_s_");
            }
        }

        public static string SelectUser {
            get {
                return resourceManager.GetString("SelectUser");
            }
        }

        public static string Send {
            get {
                return resourceManager.GetString("Send");
            }
        }

        /// <summary>
        /// Replace swaps every exact "{{brand}}" token for brand.Core.Name, which is read again on
        /// each access, so a changed brand name shows up on the next read. With a name of "Acme",
        /// "Your {{brand}} details for {{brand}}" becomes "Your Acme details for Acme". A token
        /// spelled "{{Brand}}" or "{{ brand }}" is left in place because the match is ordinal and
        /// exact.
        /// </summary>
        public static string SendDetailsEmailBody {
            get {
                return resourceManager.GetString("SendDetailsEmailBody").Replace("{{brand}}", brand.Core.Name);
            }
        }

        /// <summary>
        /// This message and its PlainText twin below apply the same token replacement in separate
        /// lookups. Each stored variant must carry the token itself, or only one of the two will
        /// show the brand.
        /// </summary>
        public static string SendEmailHasBeenResetMessage {
            get {
                return resourceManager.GetString("SendEmailHasBeenResetMessage").Replace("{{brand}}", brand.Core.Name);
            }
        }

        public static string SendEmailHasBeenResetMessagePlainText {
            get {
                return resourceManager.GetString("SendEmailHasBeenResetMessagePlainText").Replace("{{brand}}", brand.Core.Name);
            }
        }

        public static string SendHealthCheck {
            get {
                return resourceManager.GetString("SendHealthCheck");
            }
        }

        public static string SendOn {
            get {
                return resourceManager.GetString("SendOn");
            }
        }

        /// <summary>
        /// No brand substitution happens here. A "{{brand}}" token placed in this footer's text
        /// would reach the reader literally, unlike in the message getters around it;
        /// SendUsernameEmailFooter behaves the same way.
        /// </summary>
        public static string SendPasswordEmailFooter {
            get {
                return resourceManager.GetString("SendPasswordEmailFooter");
            }
        }

        /// <summary>
        /// If brand.Core.Name is null, string.Replace treats the new value as empty and removes the
        /// token. For example, "Welcome to {{brand}}" becomes "Welcome to ".
        /// </summary>
        public static string SendPasswordHasBeenResetMessage {
            get {
                return resourceManager.GetString("SendPasswordHasBeenResetMessage").Replace("{{brand}}", brand.Core.Name);
            }
        }

        /// <summary>
        /// The PlainText variant is a distinct key with its own replacement. Editing the main
        /// message's stored text does not update this one.
        /// </summary>
        public static string SendPasswordHasBeenResetMessagePlainText {
            get {
                return resourceManager.GetString("SendPasswordHasBeenResetMessagePlainText").Replace("{{brand}}", brand.Core.Name);
            }
        }

        /// <summary>
        /// This footer is returned unbranded, like SendPasswordEmailFooter, so any brand name in it
        /// must already be part of the stored text.
        /// </summary>
        public static string SendUsernameEmailFooter {
            get {
                return resourceManager.GetString("SendUsernameEmailFooter");
            }
        }

        public static string Sent {
            get {
                return resourceManager.GetString("Sent");
            }
        }

        public static string Sep {
            get {
                return resourceManager.GetString("Sep");
            }
        }

        public static string SeparatedBySemicolon {
            get {
                return resourceManager.GetString("SeparatedBySemicolon");
            }
        }

        /// <summary>
        /// SeparatedBySemicolon and SeparatedBySemicolonNoFullStop are separate entries. The code
        /// trims no punctuation, so dropping the full stop depends entirely on the second stored
        /// text.
        /// </summary>
        public static string SeparatedBySemicolonNoFullStop {
            get {
                return resourceManager.GetString("SeparatedBySemicolonNoFullStop");
            }
        }

        public static string SeparateItems {
            get {
                return resourceManager.GetString("SeparateItems");
            }
        }

        /// <summary>
        /// The getter applies no number formatting. It returns only the label for the
        /// thousands-separator option.
        /// </summary>
        public static string SeparateThousands {
            get {
                return resourceManager.GetString("SeparateThousands");
            }
        }

        public static string Separators {
            get {
                return resourceManager.GetString("Separators");
            }
        }

        public static string September {
            get {
                return resourceManager.GetString("September");
            }
        }

        public static string Sequence {
            get {
                return resourceManager.GetString("Sequence");
            }
        }

        public static string Server {
            get {
                return resourceManager.GetString("Server");
            }
        }

        public static string Service {
            get {
                return resourceManager.GetString("Service");
            }
        }

        public static string ServiceProviderSP {
            get {
                return resourceManager.GetString("ServiceProviderSP");
            }
        }

        public static string SessionDetails {
            get {
                return resourceManager.GetString("SessionDetails");
            }
        }

        public static string SessionEnd {
            get {
                return resourceManager.GetString("SessionEnd");
            }
        }

        public static string SessionStart {
            get {
                return resourceManager.GetString("SessionStart");
            }
        }

        public static string SetABracketBasis {
            get {
                return resourceManager.GetString("SetABracketBasis");
            }
        }

        public static string SetACumulativePeriodStart {
            get {
                return resourceManager.GetString("SetACumulativePeriodStart");
            }
        }

        public static string SetAFromDate {
            get {
                return resourceManager.GetString("SetAFromDate");
            }
        }

        public static string SetAnEndDate {
            get {
                return resourceManager.GetString("SetAnEndDate");
            }
        }

        public static string SetASeasonalCalendar {
            get {
                return resourceManager.GetString("SetASeasonalCalendar");
            }
        }

        public static string SetAsHomeDashboard {
            get {
                return resourceManager.GetString("SetAsHomeDashboard");
            }
        }

        public static string SetAsHomeDashboard_LC {
            get {
                return resourceManager.GetString("SetAsHomeDashboard_LC");
            }
        }

        public static string SetAStartDate {
            get {
                return resourceManager.GetString("SetAStartDate");
            }
        }

        public static string SetAVarianceEndMonth {
            get {
                return resourceManager.GetString("SetAVarianceEndMonth");
            }
        }

        /// <summary>
        /// SetAVarianceStartMonth and SetAVarianceEndMonth are independent prompts. Neither checks
        /// a month or compares the two.
        /// </summary>
        public static string SetAVarianceStartMonth {
            get {
                return resourceManager.GetString("SetAVarianceStartMonth");
            }
        }

        public static string SetBankAccounts {
            get {
                return resourceManager.GetString("SetBankAccounts");
            }
        }

        public static string SetCustomOrderFor {
            get {
                return resourceManager.GetString("SetCustomOrderFor");
            }
        }

        public static string SetDefault {
            get {
                return resourceManager.GetString("SetDefault");
            }
        }

        public static string SetDefaultPeriod {
            get {
                return resourceManager.GetString("SetDefaultPeriod");
            }
        }

        public static string SetDefaultPeriod_LC {
            get {
                return resourceManager.GetString("SetDefaultPeriod_LC");
            }
        }

        public static string SetDefaultView {
            get {
                return resourceManager.GetString("SetDefaultView");
            }
        }

        public static string SetDefaultView_LC {
            get {
                return resourceManager.GetString("SetDefaultView_LC");
            }
        }

        /// <summary>
        /// Nothing is substituted for the dimension or the filter value. The stored text comes back
        /// unchanged for the caller to complete.
        /// </summary>
        public static string SetFilterOnDimensionNTo_ {
            get {
                return resourceManager.GetString("SetFilterOnDimensionNTo_");
            }
        }

        public static string SetOrderOfGroupNames {
            get {
                return resourceManager.GetString("SetOrderOfGroupNames");
            }
        }

        public static string SetPrimary {
            get {
                return resourceManager.GetString("SetPrimary");
            }
        }

        public static string Settings {
            get {
                return resourceManager.GetString("Settings");
            }
        }

        public static string SettingsSuccessfullyUpdated {
            get {
                return resourceManager.GetString("SettingsSuccessfullyUpdated");
            }
        }

        public static string SettingTheHomeDashboardWasSuccessful {
            get {
                return resourceManager.GetString("SettingTheHomeDashboardWasSuccessful");
            }
        }

        public static string Setup {
            get {
                return resourceManager.GetString("Setup");
            }
        }

        /// <summary>
        /// The underscore sits inside the key literal. The entry is read under exactly
        /// "Set_AsRetainedEarningsCode", so a key without it would be a different entry.
        /// </summary>
        public static string Set_AsRetainedEarningsCode {
            get {
                return resourceManager.GetString("Set_AsRetainedEarningsCode");
            }
        }

        public static string Severity {
            get {
                return resourceManager.GetString("Severity");
            }
        }

        public static string Share {
            get {
                return resourceManager.GetString("Share");
            }
        }

        public static string ShareAlert {
            get {
                return resourceManager.GetString("ShareAlert");
            }
        }

        public static string Shared {
            get {
                return resourceManager.GetString("Shared");
            }
        }

        public static string ShareDashboard {
            get {
                return resourceManager.GetString("ShareDashboard");
            }
        }

        public static string SharedBy {
            get {
                return resourceManager.GetString("SharedBy");
            }
        }

        public static string SharedWith {
            get {
                return resourceManager.GetString("SharedWith");
            }
        }

        public static string SharedWithMe {
            get {
                return resourceManager.GetString("SharedWithMe");
            }
        }

        public static string ShareFavourite {
            get {
                return resourceManager.GetString("ShareFavourite");
            }
        }

        /// <summary>
        /// The getter creates or shares nothing. It returns the option's label text only.
        /// </summary>
        public static string SharePubliclyWithLink {
            get {
                return resourceManager.GetString("SharePubliclyWithLink");
            }
        }

        public static string ShareViaLinkTabTitle {
            get {
                return resourceManager.GetString("ShareViaLinkTabTitle");
            }
        }

        public static string ShareWith {
            get {
                return resourceManager.GetString("ShareWith");
            }
        }

        public static string ShareWithFolders {
            get {
                return resourceManager.GetString("ShareWithFolders");
            }
        }

        /// <summary>
        /// ShareWithFolders and ShareWithFoldersTabTitle are separate keys, as are ShareWithUsers
        /// and ShareWithIndividualsTabTitle. A tab title and its matching action label can
        /// therefore differ in any language.
        /// </summary>
        public static string ShareWithFoldersTabTitle {
            get {
                return resourceManager.GetString("ShareWithFoldersTabTitle");
            }
        }

        public static string ShareWithIndividualsTabTitle {
            get {
                return resourceManager.GetString("ShareWithIndividualsTabTitle");
            }
        }

        public static string ShareWithUsers {
            get {
                return resourceManager.GetString("ShareWithUsers");
            }
        }

        public static string Show {
            get {
                return resourceManager.GetString("Show");
            }
        }

        public static string ShowAll {
            get {
                return resourceManager.GetString("ShowAll");
            }
        }

        public static string ShowAs {
            get {
                return resourceManager.GetString("ShowAs");
            }
        }

        public static string ShowAverage {
            get {
                return resourceManager.GetString("ShowAverage");
            }
        }

        public static string ShowChanges {
            get {
                return resourceManager.GetString("ShowChanges");
            }
        }

        public static string ShowColumnGroupsOf {
            get {
                return resourceManager.GetString("ShowColumnGroupsOf");
            }
        }

        public static string ShowCurrentPrevious {
            get {
                return resourceManager.GetString("ShowCurrentPrevious");
            }
        }

        public static string ShowDataLabels {
            get {
                return resourceManager.GetString("ShowDataLabels");
            }
        }

        public static string ShowDetail {
            get {
                return resourceManager.GetString("ShowDetail");
            }
        }

        public static string ShowDimensions {
            get {
                return resourceManager.GetString("ShowDimensions");
            }
        }

        public static string ShowFullLabelName {
            get {
                return resourceManager.GetString("ShowFullLabelName");
            }
        }

        public static string ShowingPeriods {
            get {
                return resourceManager.GetString("ShowingPeriods");
            }
        }

        public static string ShowMore {
            get {
                return resourceManager.GetString("ShowMore");
            }
        }

        public static string ShowNetZero {
            get {
                return resourceManager.GetString("ShowNetZero");
            }
        }

        /// <summary>
        /// ShowNetZero and ShowNetZeroColumn are independent entries. The code links their wording
        /// in no way.
        /// </summary>
        public static string ShowNetZeroColumn {
            get {
                return resourceManager.GetString("ShowNetZeroColumn");
            }
        }

        public static string ShowOthers {
            get {
                return resourceManager.GetString("ShowOthers");
            }
        }

        public static string ShowParameters {
            get {
                return resourceManager.GetString("ShowParameters");
            }
        }

        public static string ShowPercentageOnGraph {
            get {
                return resourceManager.GetString("ShowPercentageOnGraph");
            }
        }

        public static string ShowPeriods {
            get {
                return resourceManager.GetString("ShowPeriods");
            }
        }

        public static string ShowSingleTooltip {
            get {
                return resourceManager.GetString("ShowSingleTooltip");
            }
        }

        public static string ShowSplashScreen {
            get {
                return resourceManager.GetString("ShowSplashScreen");
            }
        }

        public static string ShowStreamValues {
            get {
                return resourceManager.GetString("ShowStreamValues");
            }
        }

        public static string ShowSum {
            get {
                return resourceManager.GetString("ShowSum");
            }
        }

        public static string ShowTheAverageOfTheColumns {
            get {
                return resourceManager.GetString("ShowTheAverageOfTheColumns");
            }
        }

        /// <summary>
        /// No sums or totals are calculated in these getters. ShowSum, ShowTheSumOfUnfocusedRows
        /// and ShowTheTotalOfUnfocusedRows are separate keys whose texts are only labels.
        /// </summary>
        public static string ShowTheSumOfUnfocusedRows {
            get {
                return resourceManager.GetString("ShowTheSumOfUnfocusedRows");
            }
        }

        /// <summary>
        /// This final lookup has the same shape as the rest. An entry added to the stored resources
        /// gets no property until a getter with its exact key literal is written.
        /// </summary>
        public static string ShowTheTotalOfUnfocusedRows {
            get {
                return resourceManager.GetString("ShowTheTotalOfUnfocusedRows");
            }
        }
    }
}
