/*
 * Exposes a block of text entries as read-only static string properties on the Language class.
 * Each getter passes a fixed key literal to the class-level resourceManager and returns the
 * GetString result unchanged. In each getter the literal is spelled exactly like the property
 * name, so the property name doubles as the lookup key. Nothing is stored or cached here, and the
 * getters share only the resourceManager field, so they can be read in any order and independently
 * of one another.
 */
namespace Dorlavex.MultiLingual.LanguageResources {
    public static partial class Language {
        
        /// <summary>
        /// Reads the entry whose key is the upper-case, underscore-separated text
        /// CANNOT_ACCESS_THIS_USERS_LEADS. The literal is passed exactly as written, so changing
        /// its casing or separators changes which key is looked up.
        /// </summary>
        public static string CANNOT_ACCESS_THIS_USERS_LEADS {
            get {
                // No null check, trimming or fallback sits between GetString and the caller, so
                // whatever the lookup yields for this key is what the property returns.
                return resourceManager.GetString("CANNOT_ACCESS_THIS_USERS_LEADS");
            }
        }
        
        /// <summary>
        /// Getter-only and static, so callers read this text as Language.CANNOT_BE_GREATER_THAN
        /// without an instance and cannot assign a replacement through the property.
        /// </summary>
        public static string CANNOT_BE_GREATER_THAN {
            get {
                // Each read calls GetString again because nothing is cached in this class. A
                // caller that needs the text many times, for example inside a loop, can hold it in
                // a local to avoid repeating the lookup.
                return resourceManager.GetString("CANNOT_BE_GREATER_THAN");
            }
        }

        /// <summary>
        /// The key is the string literal, not nameof(CANNOT_BE_UPDATED). Renaming only the property
        /// keeps the old lookup working, while editing only the literal points this getter at a
        /// different entry.
        /// </summary>
        public static string CANNOT_BE_UPDATED {
            get {
                return resourceManager.GetString("CANNOT_BE_UPDATED");
            }
        }

        public static string CANNOT_CHANGE_THIS_VALUE {
            get {
                return resourceManager.GetString("CANNOT_CHANGE_THIS_VALUE");
            }
        }

        /// <summary>
        /// Same pattern as its neighbours: one constant key, one GetString call, no parameters. The
        /// property therefore cannot vary its result by argument, and any per-call detail has to be
        /// added by the caller after reading it.
        /// </summary>
        public static string CANNOT_CREATE_CUSTOM_ACTION_WITH_LANGUAGE {
            get {
                return resourceManager.GetString("CANNOT_CREATE_CUSTOM_ACTION_WITH_LANGUAGE");
            }
        }

        /// <summary>
        /// The longest key in the upper-case group still has to match the resource entry character
        /// for character. An added or missing underscore anywhere in it selects a different entry.
        /// </summary>
        public static string CANNOT_DELETE_OR_UPDATE_SEASONAL_CALENDAR_HAS_POSTED_TRANSACTIONS {
            get {
                return resourceManager.GetString("CANNOT_DELETE_OR_UPDATE_SEASONAL_CALENDAR_HAS_POSTED_TRANSACTIONS");
            }
        }

        /// <summary>
        /// The six rebate keys from here through
        /// CANNOT_DELETE_REBATE_OR_CHILDREN_HAS_UNPOSTED_TRANSACTIONS differ only in the ERROR_ROW,
        /// POSTED or UNPOSTED ending and in the OR_CHILDREN segment. Each is a separate entry, so a
        /// caller chooses among them by property and never builds the key itself.
        /// </summary>
        public static string CANNOT_DELETE_REBATE_HAS_ERROR_ROW {
            get {
                return resourceManager.GetString("CANNOT_DELETE_REBATE_HAS_ERROR_ROW");
            }
        }
        
        /// <summary>
        /// Paired with CANNOT_DELETE_REBATE_HAS_UNPOSTED_TRANSACTIONS below. The two keys differ
        /// only by the UN prefix, so reading the wrong property silently returns the other entry's
        /// text.
        /// </summary>
        public static string CANNOT_DELETE_REBATE_HAS_POSTED_TRANSACTIONS {
            get {
                return resourceManager.GetString("CANNOT_DELETE_REBATE_HAS_POSTED_TRANSACTIONS");
            }
        }

        public static string CANNOT_DELETE_REBATE_HAS_UNPOSTED_TRANSACTIONS {
            get {
                return resourceManager.GetString("CANNOT_DELETE_REBATE_HAS_UNPOSTED_TRANSACTIONS");
            }
        }

        /// <summary>
        /// Differs from CANNOT_DELETE_REBATE_HAS_ERROR_ROW only by the OR_CHILDREN segment in both
        /// the property name and the key. Keeping the two in step matters because each getter
        /// reaches its own entry.
        /// </summary>
        public static string CANNOT_DELETE_REBATE_OR_CHILDREN_HAS_ERROR_ROW {
            get {
                return resourceManager.GetString("CANNOT_DELETE_REBATE_OR_CHILDREN_HAS_ERROR_ROW");
            }
        }

        public static string CANNOT_DELETE_REBATE_OR_CHILDREN_HAS_POSTED_TRANSACTIONS {
            get {
                return resourceManager.GetString("CANNOT_DELETE_REBATE_OR_CHILDREN_HAS_POSTED_TRANSACTIONS");
            }
        }

        public static string CANNOT_DELETE_REBATE_OR_CHILDREN_HAS_UNPOSTED_TRANSACTIONS {
            get {
                return resourceManager.GetString("CANNOT_DELETE_REBATE_OR_CHILDREN_HAS_UNPOSTED_TRANSACTIONS");
            }
        }
        
        /// <summary>
        /// Property names in a partial class must be unique across the whole class. Adding another
        /// property with this name, even with a different key literal, fails to compile.
        /// </summary>
        public static string CANNOT_DELETE_SOLUTION_ITEM {
            get {
                return resourceManager.GetString("CANNOT_DELETE_SOLUTION_ITEM");
            }
        }

        public static string CANNOT_DELETE_SOURCE_WITH_SCRIPTS {
            get {
                return resourceManager.GetString("CANNOT_DELETE_SOURCE_WITH_SCRIPTS");
            }
        }

        public static string CANNOT_DELETE_TRIAL_BALANCE_STATEMENT {
            get {
                return resourceManager.GetString("CANNOT_DELETE_TRIAL_BALANCE_STATEMENT");
            }
        }

        /// <summary>
        /// As with every getter here, the lookup runs on each access rather than once at type load.
        /// Whatever the resourceManager returns at the moment of the read is what the caller sees.
        /// </summary>
        public static string CANNOT_EDIT_SCHEDULE_WHILE_UPDATE_IN_PROGRESS {
            get {
                return resourceManager.GetString("CANNOT_EDIT_SCHEDULE_WHILE_UPDATE_IN_PROGRESS");
            }
        }

        /// <summary>
        /// The key contains EXTERNALID as a single run of letters with no underscore inside it. The
        /// literal must keep exactly that spelling for the lookup to reach this entry.
        /// </summary>
        public static string CANNOT_SET_EXTERNALID_IF_NO_OWNER {
            get {
                return resourceManager.GetString("CANNOT_SET_EXTERNALID_IF_NO_OWNER");
            }
        }

        /// <summary>
        /// Another member of the upper-case, underscore-separated key group. Casing style has no
        /// effect on behaviour; only the exact literal passed to GetString does.
        /// </summary>
        public static string CANNOT_TARGET_NON_STAGING_SOURCE {
            get {
                return resourceManager.GetString("CANNOT_TARGET_NON_STAGING_SOURCE");
            }
        }

        public static string CANNOT_UPDATE_CUSTOM_ACTION_CODE {
            get {
                return resourceManager.GetString("CANNOT_UPDATE_CUSTOM_ACTION_CODE");
            }
        }

        public static string CANNOT_UPDATE_CUSTOM_ACTION_LANGUAGE {
            get {
                return resourceManager.GetString("CANNOT_UPDATE_CUSTOM_ACTION_LANGUAGE");
            }
        }

        public static string CANNOT_UPDATE_SOLUTION_ITEM {
            get {
                return resourceManager.GetString("CANNOT_UPDATE_SOLUTION_ITEM");
            }
        }

        /// <summary>
        /// Here the key style switches to PascalCase, as in CanRun. Both styles share the same
        /// class and the same resourceManager, so mixing them changes nothing about how the lookup
        /// is performed.
        /// </summary>
        public static string CanRun {
            get {
                return resourceManager.GetString("CanRun");
            }
        }
        
        public static string CanView {
            get {
                return resourceManager.GetString("CanView");
            }
        }
        
        /// <summary>
        /// CanView and CanView_Q are two distinct keys. The _Q ending is part of the literal, so
        /// each property returns its own entry, and dropping the suffix would return the CanView
        /// text instead.
        /// </summary>
        public static string CanView_Q {
            get {
                return resourceManager.GetString("CanView_Q");
            }
        }
        
        /// <summary>
        /// Case is a contextual keyword only inside switch statements, so it is legal as a property
        /// name here without an @ prefix, and its literal key is the plain text Case.
        /// </summary>
        public static string Case {
            get {
                return resourceManager.GetString("Case");
            }
        }
        
        public static string CashFlow {
            get {
                return resourceManager.GetString("CashFlow");
            }
        }
        
        public static string Categorization {
            get {
                return resourceManager.GetString("Categorization");
            }
        }
        
        public static string CellComments {
            get {
                return resourceManager.GetString("CellComments");
            }
        }
        
        public static string CenterBottom {
            get {
                return resourceManager.GetString("CenterBottom");
            }
        }
        
        public static string CenterTop {
            get {
                return resourceManager.GetString("CenterTop");
            }
        }
        
        public static string Century {
            get {
                return resourceManager.GetString("Century");
            }
        }
        
        public static string Change {
            get {
                return resourceManager.GetString("Change");
            }
        }
        
        public static string ChangeActivityFilter {
            get {
                return resourceManager.GetString("ChangeActivityFilter");
            }
        }
        
        public static string ChangeDimension {
            get {
                return resourceManager.GetString("ChangeDimension");
            }
        }
        
        public static string ChangeLogs {
            get {
                return resourceManager.GetString("ChangeLogs");
            }
        }
        
        /// <summary>
        /// The trailing underscore belongs to both the property name and the key. Removing it from
        /// the literal alone would look up ChangeMadeBy, which is a different key.
        /// </summary>
        public static string ChangeMadeBy_ {
            get {
                return resourceManager.GetString("ChangeMadeBy_");
            }
        }
        
        public static string ChangeMeasures {
            get {
                return resourceManager.GetString("ChangeMeasures");
            }
        }
        
        public static string ChangeOptions {
            get {
                return resourceManager.GetString("ChangeOptions");
            }
        }
        
        public static string ChangePassword {
            get {
                return resourceManager.GetString("ChangePassword");
            }
        }
        
        public static string ChangeProperties {
            get {
                return resourceManager.GetString("ChangeProperties");
            }
        }
        
        /// <summary>
        /// The property exposes only text. It does not check whether errors are present; callers
        /// decide when to show it and do that check themselves.
        /// </summary>
        public static string ChangesCanNotBeAppliedWhileErrorsArePresent {
            get {
                return resourceManager.GetString("ChangesCanNotBeAppliedWhileErrorsArePresent");
            }
        }
        
        public static string ChangeStream {
            get {
                return resourceManager.GetString("ChangeStream");
            }
        }
        
        public static string ChangesWillTakeEffectOnTheNextDatabaseBuild {
            get {
                return resourceManager.GetString("ChangesWillTakeEffectOnTheNextDatabaseBuild");
            }
        }
        
        public static string ChangesYouMadeMayNotBeSaved {
            get {
                return resourceManager.GetString("ChangesYouMadeMayNotBeSaved");
            }
        }
        
        public static string ChangeTemplate {
            get {
                return resourceManager.GetString("ChangeTemplate");
            }
        }
        
        /// <summary>
        /// The underscore in the middle of the name is part of the key as well, so the literal must
        /// keep ChangeThe_SelectedItemsTo exactly as it is written.
        /// </summary>
        public static string ChangeThe_SelectedItemsTo {
            get {
                return resourceManager.GetString("ChangeThe_SelectedItemsTo");
            }
        }
        
        public static string ChangeToStandardColumns {
            get {
                return resourceManager.GetString("ChangeToStandardColumns");
            }
        }
        
        /// <summary>
        /// Same trailing-underscore shape as ChangeMadeBy_. The key ChangeTo_ is distinct from any
        /// key without the underscore.
        /// </summary>
        public static string ChangeTo_ {
            get {
                return resourceManager.GetString("ChangeTo_");
            }
        }
        
        /// <summary>
        /// An upper-case key placed among PascalCase ones. Where it sits in the file has no effect
        /// on lookup, since each getter is independent.
        /// </summary>
        public static string CHANGE_OF_OWNER_NOT_AUTHORISED {
            get {
                return resourceManager.GetString("CHANGE_OF_OWNER_NOT_AUTHORISED");
            }
        }
        
        public static string ChangingConsolidationGroupsWarningMessage {
            get {
                return resourceManager.GetString("ChangingConsolidationGroupsWarningMessage");
            }
        }
        
        /// <summary>
        /// The only getter in this block whose key literal is written as two pieces. Together they
        /// spell exactly the property name.
        /// </summary>
        public static string ChangingTheBracketBasisWithExistingBracketsMayProduceUnexpectedResults_AreYouSureYouWantToChangeTheBracketBasis {
            get {
                // The two literals are compile-time constants, so the + joins them into a single
                // constant key with no runtime work. Any edit must keep the halves joined with no
                // space or separator between them, or the key no longer matches the entry.
                return resourceManager.GetString("ChangingTheBracketBasisWithExistingBracketsMayProduceUnexpectedResults_AreYouSureYou" +
                        "WantToChangeTheBracketBasis");
            }
        }
        
        /// <summary>
        /// The next few keys share a long common stem and differ only in words such as Method, Type
        /// and TypeToAlternateBracket. Each remains a separate entry that has to be read through
        /// its own property.
        /// </summary>
        public static string ChangingTheCalculationMethodWillRemoveAllExistingBrackets_WouldYouLikeToContinue {
            get {
                return resourceManager.GetString("ChangingTheCalculationMethodWillRemoveAllExistingBrackets_WouldYouLikeToContinue");
            }
        }
        
        public static string ChangingTheCalculationTypeWillRemoveAllExistingBrackets_WouldYouLikeToContinue {
            get {
                return resourceManager.GetString("ChangingTheCalculationTypeWillRemoveAllExistingBrackets_WouldYouLikeToContinue");
            }
        }
        
        public static string ChangingTheOwnerWillRemoveTheExternalLinkAreYouSureYouWantToContinue_Q {
            get {
                return resourceManager.GetString("ChangingTheOwnerWillRemoveTheExternalLinkAreYouSureYouWantToContinue_Q");
            }
        }
        
        /// <summary>
        /// The key is well over eighty characters on a single line. Its length has no effect on the
        /// lookup beyond the literal having to match the entry exactly.
        /// </summary>
        public static string ChangingTheTypeToAlternateBracketWillRemoveAllExistingBrackets_WouldYouLikeToContinue {
            get {
                return resourceManager.GetString("ChangingTheTypeToAlternateBracketWillRemoveAllExistingBrackets_WouldYouLikeToContinue");
            }
        }
        
        public static string ChangingThisRulesTemplateWillClearAllCurrentRuleDetails {
            get {
                return resourceManager.GetString("ChangingThisRulesTemplateWillClearAllCurrentRuleDetails");
            }
        }
        
        public static string Channel {
            get {
                return resourceManager.GetString("Channel");
            }
        }
        
        /// <summary>
        /// Chart and Charts below are separate keys. Plural forms are not derived from the singular
        /// here; each has its own entry and its own getter.
        /// </summary>
        public static string Chart {
            get {
                return resourceManager.GetString("Chart");
            }
        }
        
        public static string ChartBuilderChooseColumnsMessage {
            get {
                return resourceManager.GetString("ChartBuilderChooseColumnsMessage");
            }
        }
        
        public static string ChartBuilderSelectRowsMessage {
            get {
                return resourceManager.GetString("ChartBuilderSelectRowsMessage");
            }
        }
        
        public static string ChartBuilderUseColumnsMenuMessage {
            get {
                return resourceManager.GetString("ChartBuilderUseColumnsMenuMessage");
            }
        }
        
        public static string Charts {
            get {
                return resourceManager.GetString("Charts");
            }
        }
        
        public static string ChartTheseColumns {
            get {
                return resourceManager.GetString("ChartTheseColumns");
            }
        }
        
        public static string ChartThisColumn {
            get {
                return resourceManager.GetString("ChartThisColumn");
            }
        }
        
        public static string ChartType {
            get {
                return resourceManager.GetString("ChartType");
            }
        }
        
        /// <summary>
        /// This property only supplies text. It does not check any chart registration; that check,
        /// if present, lives with whatever caller shows the text.
        /// </summary>
        public static string ChartTypeIsNotRegistered {
            get {
                return resourceManager.GetString("ChartTypeIsNotRegistered");
            }
        }
        
        public static string ChartWhichValue {
            get {
                return resourceManager.GetString("ChartWhichValue");
            }
        }
        
        /// <summary>
        /// The underscore in Chart_Line and Chart_Pareto is part of each key. Both literals must
        /// keep it to reach their entries.
        /// </summary>
        public static string Chart_Line {
            get {
                return resourceManager.GetString("Chart_Line");
            }
        }
        
        public static string Chart_Pareto {
            get {
                return resourceManager.GetString("Chart_Pareto");
            }
        }
        
        /// <summary>
        /// The key text matches the property name letter for letter, including the casing of Sql
        /// and ShowPlan. Any change to that casing in the literal changes which key is looked up.
        /// </summary>
        public static string CheckThatYourSqlServerUserHasTheShowPlanPermission {
            get {
                return resourceManager.GetString("CheckThatYourSqlServerUserHasTheShowPlanPermission");
            }
        }
        
        public static string Child {
            get {
                return resourceManager.GetString("Child");
            }
        }
        
        /// <summary>
        /// The _NoProperties ending forms part of this key. It is a separate entry from any key
        /// that ends at PropertyType.
        /// </summary>
        public static string ChildDimensionHasInvalidIncludeAsPropertyType_NoProperties {
            get {
                return resourceManager.GetString("ChildDimensionHasInvalidIncludeAsPropertyType_NoProperties");
            }
        }
        
        public static string ChildDimensionHasNoFirstProperty {
            get {
                return resourceManager.GetString("ChildDimensionHasNoFirstProperty");
            }
        }
        
        public static string ChildOfProRataMustBeWholeMonths {
            get {
                return resourceManager.GetString("ChildOfProRataMustBeWholeMonths");
            }
        }

        /// <summary>
        /// ChildRebate and ChildRebateParentheses below are distinct keys. The second is its own
        /// stored entry and is not built by wrapping the first in parentheses.
        /// </summary>
        public static string ChildRebate {
            get {
                return resourceManager.GetString("ChildRebate");
            }
        }
        
        public static string ChildRebateParentheses {
            get {
                return resourceManager.GetString("ChildRebateParentheses");
            }
        }
        
        public static string Children {
            get {
                return resourceManager.GetString("Children");
            }
        }
        
        /// <summary>
        /// Opens a short run of upper-case CHILD_ keys in the same style as the CANNOT_ group.
        /// These three getters likewise return their lookup results unchanged.
        /// </summary>
        public static string CHILD_CANNOT_HAVE_BRACKETS {
            get {
                return resourceManager.GetString("CHILD_CANNOT_HAVE_BRACKETS");
            }
        }

        public static string CHILD_MUST_HAVE_PARENT {
            get {
                return resourceManager.GetString("CHILD_MUST_HAVE_PARENT");
            }
        }

        public static string CHILD_REBATE_CANNOT_BE_PARENT {
            get {
                return resourceManager.GetString("CHILD_REBATE_CANNOT_BE_PARENT");
            }
        }

        /// <summary>
        /// Choose is a short, generic key. Because the key is the literal itself, any other getter
        /// passing Choose would receive the same entry.
        /// </summary>
        public static string Choose {
            get {
                return resourceManager.GetString("Choose");
            }
        }
                
        public static string ChooseAnAgendaItem {
            get {
                return resourceManager.GetString("ChooseAnAgendaItem");
            }
        }
        
        public static string ChooseANameForThisRule {
            get {
                return resourceManager.GetString("ChooseANameForThisRule");
            }
        }
        
        public static string ChooseAShorterDescriptionForThisRule {
            get {
                return resourceManager.GetString("ChooseAShorterDescriptionForThisRule");
            }
        }
        
        public static string ChooseAShorterNameForThisRule {
            get {
                return resourceManager.GetString("ChooseAShorterNameForThisRule");
            }
        }
        
        /// <summary>
        /// The underscore before Item is kept in both the property name and the key. The literal is
        /// used as written and nothing is substituted into it here.
        /// </summary>
        public static string ChooseAtLeastOne_Item {
            get {
                return resourceManager.GetString("ChooseAtLeastOne_Item");
            }
        }
        
        public static string ChooseCustomPeriod {
            get {
                return resourceManager.GetString("ChooseCustomPeriod");
            }
        }
        
        public static string ChooseDate {
            get {
                return resourceManager.GetString("ChooseDate");
            }
        }
        
        public static string Circle {
            get {
                return resourceManager.GetString("Circle");
            }
        }
        
        public static string City {
            get {
                return resourceManager.GetString("City");
            }
        }
        
        public static string Classic {
            get {
                return resourceManager.GetString("Classic");
            }
        }
        
        public static string ClassicExcel {
            get {
                return resourceManager.GetString("ClassicExcel");
            }
        }
        
        public static string CleanSQL {
            get {
                return resourceManager.GetString("CleanSQL");
            }
        }
        
        public static string Clear {
            get {
                return resourceManager.GetString("Clear");
            }
        }
        
        public static string ClearAll {
            get {
                return resourceManager.GetString("ClearAll");
            }
        }
        
        public static string ClearBankAccounts {
            get {
                return resourceManager.GetString("ClearBankAccounts");
            }
        }
        
        public static string ClearColumnMappings {
            get {
                return resourceManager.GetString("ClearColumnMappings");
            }
        }
        
        /// <summary>
        /// The key ends in N, and that letter is part of the lookup text. Anything a caller later
        /// combines with the result happens after this property returns.
        /// </summary>
        public static string ClearFilterOnDimensionN {
            get {
                return resourceManager.GetString("ClearFilterOnDimensionN");
            }
        }
        
        public static string ClearRestrictions {
            get {
                return resourceManager.GetString("ClearRestrictions");
            }
        }
        
        public static string ClearTemplate {
            get {
                return resourceManager.GetString("ClearTemplate");
            }
        }
        
        public static string ClickFinish {
            get {
                return resourceManager.GetString("ClickFinish");
            }
        }
        
        public static string ClickForUserDetails {
            get {
                return resourceManager.GetString("ClickForUserDetails");
            }
        }
        
        public static string ClickHere {
            get {
                return resourceManager.GetString("ClickHere");
            }
        }
        
        public static string ClickNext {
            get {
                return resourceManager.GetString("ClickNext");
            }
        }
        
        /// <summary>
        /// Like the others, this getter returns text only. It performs no clipboard or password
        /// handling itself.
        /// </summary>
        public static string ClickPasswordToCopy {
            get {
                return resourceManager.GetString("ClickPasswordToCopy");
            }
        }
        
        public static string ClickToMakeThemExpandable {
            get {
                return resourceManager.GetString("ClickToMakeThemExpandable");
            }
        }
        
        public static string ClickToStopThemFromBeingExpandable {
            get {
                return resourceManager.GetString("ClickToStopThemFromBeingExpandable");
            }
        }
        
        /// <summary>
        /// ClientHostname and ClientVersion are plain text keys. Neither getter reads the host or
        /// the version; each returns only the stored entry.
        /// </summary>
        public static string ClientHostname {
            get {
                return resourceManager.GetString("ClientHostname");
            }
        }
        
        public static string ClientVersion {
            get {
                return resourceManager.GetString("ClientVersion");
            }
        }
        
        public static string Clipboard {
            get {
                return resourceManager.GetString("Clipboard");
            }
        }
        
        public static string Clone {
            get {
                return resourceManager.GetString("Clone");
            }
        }
        
        public static string CloneAndReplace {
            get {
                return resourceManager.GetString("CloneAndReplace");
            }
        }
        
        public static string CloneCustomAction {
            get {
                return resourceManager.GetString("CloneCustomAction");
            }
        }
        
        public static string CloneDashboard {
            get {
                return resourceManager.GetString("CloneDashboard");
            }
        }
        
        public static string CloneDatabase {
            get {
                return resourceManager.GetString("CloneDatabase");
            }
        }
        
        /// <summary>
        /// CloneEllipsis is a separate key from Clone. The ellipsis is not appended in code; it
        /// comes from whatever the entry holds.
        /// </summary>
        public static string CloneEllipsis {
            get {
                return resourceManager.GetString("CloneEllipsis");
            }
        }
        
        public static string CloneFailed {
            get {
                return resourceManager.GetString("CloneFailed");
            }
        }
        
        public static string CloneParentRestrictions {
            get {
                return resourceManager.GetString("CloneParentRestrictions");
            }
        }
        
        public static string CloneProject {
            get {
                return resourceManager.GetString("CloneProject");
            }
        }
        
        public static string CloneStream {
            get {
                return resourceManager.GetString("CloneStream");
            }
        }
        
        public static string CloneUser {
            get {
                return resourceManager.GetString("CloneUser");
            }
        }
        
        /// <summary>
        /// Every property in this class is static, so the text is reached as
        /// Language.CloningMultipleRules with no object to create or dispose.
        /// </summary>
        public static string CloningMultipleRules {
            get {
                return resourceManager.GetString("CloningMultipleRules");
            }
        }
        
        public static string CloningProject {
            get {
                return resourceManager.GetString("CloningProject");
            }
        }
        
        public static string Close {
            get {
                return resourceManager.GetString("Close");
            }
        }
        
        public static string CloserIsBetter {
            get {
                return resourceManager.GetString("CloserIsBetter");
            }
        }
        
        public static string Cloud {
            get {
                return resourceManager.GetString("Cloud");
            }
        }
        
        public static string CloudDetails {
            get {
                return resourceManager.GetString("CloudDetails");
            }
        }
        
        public static string CloudSyncConfiguration {
            get {
                return resourceManager.GetString("CloudSyncConfiguration");
            }
        }
        
        /// <summary>
        /// Opens the CL_ prefixed group, which runs through CL_TransactionPropertyTitle. The prefix
        /// is part of each key literal, not something added at lookup time.
        /// </summary>
        public static string CL_AutomaticRepair {
            get {
                return resourceManager.GetString("CL_AutomaticRepair");
            }
        }
        
        public static string CL_BudgetStreamAdded {
            get {
                return resourceManager.GetString("CL_BudgetStreamAdded");
            }
        }

        public static string CL_BudgetStreamDeleted {
            get {
                return resourceManager.GetString("CL_BudgetStreamDeleted");
            }
        }

        public static string CL_BudgetStreamTitle {
            get {
                return resourceManager.GetString("CL_BudgetStreamTitle");
            }
        }

        public static string CL_ChildDimensionsAndMappingsUpdatedByInternalApi {
            get {
                return resourceManager.GetString("CL_ChildDimensionsAndMappingsUpdatedByInternalApi");
            }
        }

        public static string CL_ChildDimensionsCreatedAndMappedByInternalApi {
            get {
                return resourceManager.GetString("CL_ChildDimensionsCreatedAndMappedByInternalApi");
            }
        }

        public static string CL_ChildDimensionsUnmappedAndDeletedByInternalApi {
            get {
                return resourceManager.GetString("CL_ChildDimensionsUnmappedAndDeletedByInternalApi");
            }
        }
        
        /// <summary>
        /// As with the other trailing-underscore keys, CL_ClonedFrom_ keeps its final underscore in
        /// the literal, so the entry must be stored under that exact text.
        /// </summary>
        public static string CL_ClonedFrom_ {
            get {
                return resourceManager.GetString("CL_ClonedFrom_");
            }
        }
        
        public static string CL_DatabaseEdited {
            get {
                return resourceManager.GetString("CL_DatabaseEdited");
            }
        }
        
        public static string CL_DataItemMappingsClonedToNewDataItem {
            get {
                return resourceManager.GetString("CL_DataItemMappingsClonedToNewDataItem");
            }
        }
        
        public static string CL_DataItemReplaced {
            get {
                return resourceManager.GetString("CL_DataItemReplaced");
            }
        }
        
        public static string CL_DateAdded {
            get {
                return resourceManager.GetString("CL_DateAdded");
            }
        }
        
        public static string CL_DateRemoved {
            get {
                return resourceManager.GetString("CL_DateRemoved");
            }
        }
        
        public static string CL_DimensionAdded {
            get {
                return resourceManager.GetString("CL_DimensionAdded");
            }
        }
        
        public static string CL_DimensionDataItemAdded {
            get {
                return resourceManager.GetString("CL_DimensionDataItemAdded");
            }
        }
        
        public static string CL_DimensionDataItemMappingAdded {
            get {
                return resourceManager.GetString("CL_DimensionDataItemMappingAdded");
            }
        }
        
        public static string CL_DimensionDataItemMappingRemoved {
            get {
                return resourceManager.GetString("CL_DimensionDataItemMappingRemoved");
            }
        }
        
        public static string CL_DimensionDataItemRemoved {
            get {
                return resourceManager.GetString("CL_DimensionDataItemRemoved");
            }
        }
        
        /// <summary>
        /// The dimension-related CL_ keys from here on differ only by their final word, such as
        /// Format, HideCode and Position. Each word selects its own entry.
        /// </summary>
        public static string CL_DimensionFormat {
            get {
                return resourceManager.GetString("CL_DimensionFormat");
            }
        }
        
        public static string CL_DimensionHideCode {
            get {
                return resourceManager.GetString("CL_DimensionHideCode");
            }
        }
        
        public static string CL_DimensionIncludeAsProperty {
            get {
                return resourceManager.GetString("CL_DimensionIncludeAsProperty");
            }
        }
        
        public static string CL_DimensionIncludeAsPropertyType {
            get {
                return resourceManager.GetString("CL_DimensionIncludeAsPropertyType");
            }
        }
        
        public static string CL_DimensionLinkAdded {
            get {
                return resourceManager.GetString("CL_DimensionLinkAdded");
            }
        }
        
        public static string CL_DimensionLinkRemoved {
            get {
                return resourceManager.GetString("CL_DimensionLinkRemoved");
            }
        }

        /// <summary>
        /// CL_DimensionLinks and CL_DimensionLinksChanged below are separate keys. The shorter one
        /// is a full key in its own right, not a prefix the lookup extends.
        /// </summary>
        public static string CL_DimensionLinks {
            get {
                return resourceManager.GetString("CL_DimensionLinks");
            }
        }
        
        public static string CL_DimensionLinksChanged {
            get {
                return resourceManager.GetString("CL_DimensionLinksChanged");
            }
        }
        
        public static string CL_DimensionPosition {
            get {
                return resourceManager.GetString("CL_DimensionPosition");
            }
        }
        
        public static string CL_DimensionPropertyAdded {
            get {
                return resourceManager.GetString("CL_DimensionPropertyAdded");
            }
        }
        
        public static string CL_DimensionPropertyDateFormatCode {
            get {
                return resourceManager.GetString("CL_DimensionPropertyDateFormatCode");
            }
        }
        
        public static string CL_DimensionPropertyFormat {
            get {
                return resourceManager.GetString("CL_DimensionPropertyFormat");
            }
        }
        
        public static string CL_DimensionPropertyLinkAdded {
            get {
                return resourceManager.GetString("CL_DimensionPropertyLinkAdded");
            }
        }
        
        public static string CL_DimensionPropertyLinkRemoved {
            get {
                return resourceManager.GetString("CL_DimensionPropertyLinkRemoved");
            }
        }
        
        public static string CL_DimensionPropertyLinks {
            get {
                return resourceManager.GetString("CL_DimensionPropertyLinks");
            }
        }
        
        public static string CL_DimensionPropertyPosition {
            get {
                return resourceManager.GetString("CL_DimensionPropertyPosition");
            }
        }
        
        public static string CL_DimensionPropertyPropType {
            get {
                return resourceManager.GetString("CL_DimensionPropertyPropType");
            }
        }
        
        public static string CL_DimensionPropertyRemoved {
            get {
                return resourceManager.GetString("CL_DimensionPropertyRemoved");
            }
        }
        
        public static string CL_DimensionPropertyTitle {
            get {
                return resourceManager.GetString("CL_DimensionPropertyTitle");
            }
        }
        
        public static string CL_DimensionRemoved {
            get {
                return resourceManager.GetString("CL_DimensionRemoved");
            }
        }
        
        public static string CL_DimensionTitle {
            get {
                return resourceManager.GetString("CL_DimensionTitle");
            }
        }
        
        /// <summary>
        /// Another trailing-underscore key in the CL_ group. The literal keeps the underscore so
        /// the lookup matches the stored entry.
        /// </summary>
        public static string CL_InstalledFromSolution_ {
            get {
                return resourceManager.GetString("CL_InstalledFromSolution_");
            }
        }
        
        public static string CL_MeasureAdded {
            get {
                return resourceManager.GetString("CL_MeasureAdded");
            }
        }
        
        public static string CL_MeasureCalculation {
            get {
                return resourceManager.GetString("CL_MeasureCalculation");
            }
        }
        
        public static string CL_MeasureFormat {
            get {
                return resourceManager.GetString("CL_MeasureFormat");
            }
        }
        
        public static string CL_MeasurePosition {
            get {
                return resourceManager.GetString("CL_MeasurePosition");
            }
        }
        
        public static string CL_MeasureRemoved {
            get {
                return resourceManager.GetString("CL_MeasureRemoved");
            }
        }
        
        public static string CL_MeasureTitle {
            get {
                return resourceManager.GetString("CL_MeasureTitle");
            }
        }
        
        /// <summary>
        /// The CL_Period keys cover Days changed and Type added or removed. Each getter makes one
        /// independent lookup with no shared intermediate value.
        /// </summary>
        public static string CL_PeriodDaysChanged {
            get {
                return resourceManager.GetString("CL_PeriodDaysChanged");
            }
        }

        public static string CL_PeriodTypeAdded {
            get {
                return resourceManager.GetString("CL_PeriodTypeAdded");
            }
        }
        
        public static string CL_PeriodTypeRemoved {
            get {
                return resourceManager.GetString("CL_PeriodTypeRemoved");
            }
        }
        
        /// <summary>
        /// CL_RevertedFrom_ follows the same shape as CL_ClonedFrom_ and CL_SolutionInstalledFrom_.
        /// Each is its own key with its own trailing underscore.
        /// </summary>
        public static string CL_RevertedFrom_ {
            get {
                return resourceManager.GetString("CL_RevertedFrom_");
            }
        }
        
        public static string CL_SolutionInstalledFrom_ {
            get {
                return resourceManager.GetString("CL_SolutionInstalledFrom_");
            }
        }
        
        /// <summary>
        /// The CL_Stream keys mirror the CL_Dimension keys in naming. Because they are separate
        /// literals, changing one group leaves the other untouched.
        /// </summary>
        public static string CL_StreamAdded {
            get {
                return resourceManager.GetString("CL_StreamAdded");
            }
        }
        
        public static string CL_StreamCloned {
            get {
                return resourceManager.GetString("CL_StreamCloned");
            }
        }
        
        public static string CL_StreamDataItemAdded {
            get {
                return resourceManager.GetString("CL_StreamDataItemAdded");
            }
        }
        
        public static string CL_StreamDataItemMappingAdded {
            get {
                return resourceManager.GetString("CL_StreamDataItemMappingAdded");
            }
        }
        
        public static string CL_StreamDataItemMappingRemoved {
            get {
                return resourceManager.GetString("CL_StreamDataItemMappingRemoved");
            }
        }
        
        public static string CL_StreamDataItemRemoved {
            get {
                return resourceManager.GetString("CL_StreamDataItemRemoved");
            }
        }
        
        /// <summary>
        /// CL_StreamIsBalance is text only. The property does not read or test any balance value.
        /// </summary>
        public static string CL_StreamIsBalance {
            get {
                return resourceManager.GetString("CL_StreamIsBalance");
            }
        }
        
        public static string CL_StreamPosition {
            get {
                return resourceManager.GetString("CL_StreamPosition");
            }
        }
        
        public static string CL_StreamRemoved {
            get {
                return resourceManager.GetString("CL_StreamRemoved");
            }
        }
        
        public static string CL_StreamTitle {
            get {
                return resourceManager.GetString("CL_StreamTitle");
            }
        }
        
        /// <summary>
        /// The CL_TransactionProperty keys repeat the suffixes of the CL_DimensionProperty keys,
        /// including DateFormatCode, Links and PropType. Each still needs its own stored entry.
        /// </summary>
        public static string CL_TransactionPropertyAdded {
            get {
                return resourceManager.GetString("CL_TransactionPropertyAdded");
            }
        }
        
        public static string CL_TransactionPropertyDateFormatCode {
            get {
                return resourceManager.GetString("CL_TransactionPropertyDateFormatCode");
            }
        }
        
        public static string CL_TransactionPropertyFormat {
            get {
                return resourceManager.GetString("CL_TransactionPropertyFormat");
            }
        }
        
        public static string CL_TransactionPropertyLinkAdded {
            get {
                return resourceManager.GetString("CL_TransactionPropertyLinkAdded");
            }
        }
        
        public static string CL_TransactionPropertyLinkRemoved {
            get {
                return resourceManager.GetString("CL_TransactionPropertyLinkRemoved");
            }
        }
        
        public static string CL_TransactionPropertyLinks {
            get {
                return resourceManager.GetString("CL_TransactionPropertyLinks");
            }
        }
        
        public static string CL_TransactionPropertyPosition {
            get {
                return resourceManager.GetString("CL_TransactionPropertyPosition");
            }
        }
        
        public static string CL_TransactionPropertyPropType {
            get {
                return resourceManager.GetString("CL_TransactionPropertyPropType");
            }
        }
        
        public static string CL_TransactionPropertyRemoved {
            get {
                return resourceManager.GetString("CL_TransactionPropertyRemoved");
            }
        }
        
        public static string CL_TransactionPropertyTitle {
            get {
                return resourceManager.GetString("CL_TransactionPropertyTitle");
            }
        }
        
        /// <summary>
        /// Code, Codes and CodeCompare are three independent keys, and none of their values is
        /// derived from another.
        /// </summary>
        public static string Code {
            get {
                return resourceManager.GetString("Code");
            }
        }
        
        public static string CodeCompare {
            get {
                return resourceManager.GetString("CodeCompare");
            }
        }
        
        public static string Codes {
            get {
                return resourceManager.GetString("Codes");
            }
        }
        
        /// <summary>
        /// The _Amp_ segment is part of this key as written. The literal is passed unchanged, with
        /// no escaping or substitution.
        /// </summary>
        public static string Code_Amp_FirstProperty {
            get {
                return resourceManager.GetString("Code_Amp_FirstProperty");
            }
        }
        
        public static string Collaboration {
            get {
                return resourceManager.GetString("Collaboration");
            }
        }
        
        public static string CollapseGroupings {
            get {
                return resourceManager.GetString("CollapseGroupings");
            }
        }
        
        public static string ColourForTotals {
            get {
                return resourceManager.GetString("ColourForTotals");
            }
        }
        
        public static string ColourPalette {
            get {
                return resourceManager.GetString("ColourPalette");
            }
        }
        
        public static string ColourScheme {
            get {
                return resourceManager.GetString("ColourScheme");
            }
        }
        
        public static string Column {
            get {
                return resourceManager.GetString("Column");
            }
        }
        
        public static string ColumnBuilder {
            get {
                return resourceManager.GetString("ColumnBuilder");
            }
        }
        
        public static string ColumnContains {
            get {
                return resourceManager.GetString("ColumnContains");
            }
        }
        
        public static string ColumnGroups {
            get {
                return resourceManager.GetString("ColumnGroups");
            }
        }
        
        public static string ColumnHeaders {
            get {
                return resourceManager.GetString("ColumnHeaders");
            }
        }
        
        public static string ColumnIsHidden {
            get {
                return resourceManager.GetString("ColumnIsHidden");
            }
        }
        
        public static string ColumnName {
            get {
                return resourceManager.GetString("ColumnName");
            }
        }
        
        public static string Columns {
            get {
                return resourceManager.GetString("Columns");
            }
        }
        
        /// <summary>
        /// Columnstore uses a lower-case s, and the literal must match that exactly. ColumnStore
        /// would be a different literal passed to GetString.
        /// </summary>
        public static string Columnstore {
            get {
                return resourceManager.GetString("Columnstore");
            }
        }
        
        public static string ColumnToUseForShowNetZero {
            get {
                return resourceManager.GetString("ColumnToUseForShowNetZero");
            }
        }
        
        public static string Combo {
            get {
                return resourceManager.GetString("Combo");
            }
        }
        
        /// <summary>
        /// The ComboCharts keys only supply messages. Nothing here counts measures or checks modes;
        /// those checks, if any, belong to the callers.
        /// </summary>
        public static string ComboChartsDoNotSupportThisMode {
            get {
                return resourceManager.GetString("ComboChartsDoNotSupportThisMode");
            }
        }
        
        public static string ComboChartsInThisModeOnlySupportsOneMeasure {
            get {
                return resourceManager.GetString("ComboChartsInThisModeOnlySupportsOneMeasure");
            }
        }
        
        /// <summary>
        /// This key and ComboChartsInThisModeOnlySupportsOneMeasure differ in both the count word
        /// and the verb form. Each is kept exactly as written.
        /// </summary>
        public static string ComboChartsInThisModeOnlySupportTwoMeasures {
            get {
                return resourceManager.GetString("ComboChartsInThisModeOnlySupportTwoMeasures");
            }
        }
        
        public static string ComingSoon {
            get {
                return resourceManager.GetString("ComingSoon");
            }
        }
        
        public static string Comment {
            get {
                return resourceManager.GetString("Comment");
            }
        }
        
        /// <summary>
        /// The property returns message text only. It does not check whether any comment is empty.
        /// </summary>
        public static string CommentCannotBeEmpty {
            get {
                return resourceManager.GetString("CommentCannotBeEmpty");
            }
        }
        
        public static string CommentDoesNotExist {
            get {
                return resourceManager.GetString("CommentDoesNotExist");
            }
        }
        
        public static string Comments {
            get {
                return resourceManager.GetString("Comments");
            }
        }
        
        /// <summary>
        /// CommentSave is a separate key from Comment and Comments, and each of the three getters
        /// performs its own lookup.
        /// </summary>
        public static string CommentSave {
            get {
                return resourceManager.GetString("CommentSave");
            }
        }
        
        public static string Communication {
            get {
                return resourceManager.GetString("Communication");
            }
        }
        
        public static string Company {
            get {
                return resourceManager.GetString("Company");
            }
        }
        
        public static string CompanyName {
            get {
                return resourceManager.GetString("CompanyName");
            }
        }
        
        public static string Compare {
            get {
                return resourceManager.GetString("Compare");
            }
        }
        
        public static string ComparedTo {
            get {
                return resourceManager.GetString("ComparedTo");
            }
        }
        
        /// <summary>
        /// The double trailing underscore is part of the key. Both underscores must stay in the
        /// literal for the lookup to reach this entry.
        /// </summary>
        public static string ComparedToThe__ {
            get {
                return resourceManager.GetString("ComparedToThe__");
            }
        }
        
        /// <summary>
        /// Complete and Completed are distinct keys. No tense change is produced in code; each
        /// comes from its own entry.
        /// </summary>
        public static string Complete {
            get {
                return resourceManager.GetString("Complete");
            }
        }
        
        public static string Completed {
            get {
                return resourceManager.GetString("Completed");
            }
        }
        
        /// <summary>
        /// The last getter in this block, following the same single-lookup pattern with its key
        /// spelled exactly like the property name.
        /// </summary>
        public static string ComposeEmail {
            get {
                return resourceManager.GetString("ComposeEmail");
            }
        }
    }
}
