/*
 * Exposes localized user-interface text as static read-only string properties, each of which
 * passes resourceManager.GetString a key literal spelled the same as the property name. The
 * properties hold no state of their own. The shared resourceManager is the only thing they all
 * touch, and every read performs a new lookup rather than returning a stored copy. Callers need no
 * setup call in this class and can read the properties in any order. Assuming resourceManager is a
 * System.Resources.ResourceManager, the returned text depends on the reading thread's
 * CultureInfo.CurrentUICulture at the moment of the read, and a key with no entry in any fallback
 * resource set yields null.
 */
using System;
using System.Globalization;
using System.Data;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;


namespace Dorlavex.MultiLingual.LanguageResources
{
	public static partial class Language
	{
		/// <summary>
		/// Resolves its text on every read by key lookup. The literal must match the resource entry
		/// exactly, because renaming the property leaves the string passed to GetString unchanged.
		/// </summary>
		public static string AreYouSureYouWantToRemoveExternalLinksFromAllFavourites {
			get {
				// The key is a plain string literal rather than a compiler-checked reference, so a
				// misspelling compiles cleanly and only shows up at run time as null or fallback
				// text.
				return resourceManager.GetString("AreYouSureYouWantToRemoveExternalLinksFromAllFavourites");
			}
		}
		/// <summary>
		/// The dashboards, selected-favourites and all-favourites prompts are three separate keys,
		/// so every translated resource set needs all three entries even where the wordings
		/// overlap.
		/// </summary>
		public static string AreYouSureYouWantToRemoveExternalLinksFromTheSelectedDashboards {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveExternalLinksFromTheSelectedDashboards");
			}
		}
		/// <summary>
		/// Each of these three prompts is looked up independently, so a missing translation for one
		/// does not affect what the other two return.
		/// </summary>
		public static string AreYouSureYouWantToRemoveExternalLinksFromTheSelectedFavourites {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveExternalLinksFromTheSelectedFavourites");
			}
		}
		/// <summary>
		/// Has no _Q suffix, unlike AreYouSureYouWantToRemoveTheSelectedItems_Q further down. The
		/// suffix is part of the key, so the two resolve to separate entries and never share text.
		/// </summary>
		public static string AreYouSureYouWantToRemoveTheseItems {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveTheseItems");
			}
		}
		public static string AreYouSureYouWantToRemoveTheSelectedAccounts_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveTheSelectedAccounts_Q");
			}
		}
		public static string AreYouSureYouWantToRemoveTheSelectedActivities_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveTheSelectedActivities_Q");
			}
		}
		/// <summary>
		/// Like every getter here, returns the stored text unchanged. No trimming, casing or
		/// formatting happens between GetString and the caller.
		/// </summary>
		public static string AreYouSureYouWantToRemoveTheSelectedAttachments_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveTheSelectedAttachments_Q");
			}
		}
		public static string AreYouSureYouWantToRemoveTheSelectedAttendees_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveTheSelectedAttendees_Q");
			}
		}
		public static string AreYouSureYouWantToRemoveTheSelectedCampaigns_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveTheSelectedCampaigns_Q");
			}
		}
		public static string AreYouSureYouWantToRemoveTheSelectedContacts_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveTheSelectedContacts_Q");
			}
		}
		/// <summary>
		/// Worked case with a ResourceManager and a current UI culture of fr-CA: the lookup tries
		/// fr-CA, then fr, then the neutral resources, and returns the first match it finds.
		/// </summary>
		public static string AreYouSureYouWantToRemoveTheSelectedItems_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveTheSelectedItems_Q");
			}
		}
		public static string AreYouSureYouWantToRemoveTheSelectedLeads_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveTheSelectedLeads_Q");
			}
		}
		public static string AreYouSureYouWantToRemoveTheSelectedMembers_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveTheSelectedMembers_Q");
			}
		}
		public static string AreYouSureYouWantToRemoveTheSelectedTables_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveTheSelectedTables_Q");
			}
		}
		public static string AreYouSureYouWantToRemoveTheSelectedTeams_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveTheSelectedTeams_Q");
			}
		}
		/// <summary>
		/// Singular prompt. The plural AreYouSureYouWantToRemoveTheSelectedActivities_Q is a
		/// distinct key, so the choice between them is made by whoever reads the property, not by
		/// this class.
		/// </summary>
		public static string AreYouSureYouWantToRemoveThisActivity_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveThisActivity_Q");
			}
		}
		public static string AreYouSureYouWantToRemoveThisDashboard {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveThisDashboard");
			}
		}
		public static string AreYouSureYouWantToRemoveThisItem {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveThisItem");
			}
		}
		public static string AreYouSureYouWantToRemoveThisLine {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveThisLine");
			}
		}
		/// <summary>
		/// This key ends in Q with no underscore, unlike most of its neighbours. The literal must
		/// keep that exact spelling or the lookup misses.
		/// </summary>
		public static string AreYouSureYouWantToRemoveThisSolutionQ {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveThisSolutionQ");
			}
		}
		public static string AreYouSureYouWantToRemoveThisWidget {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveThisWidget");
			}
		}
		/// <summary>
		/// With a ResourceManager, GetString throws InvalidOperationException when the entry under
		/// this key exists but is not a string, so a mistyped resource fails loudly here rather
		/// than returning null.
		/// </summary>
		public static string AreYouSureYouWantToRemoveYourAccessToThisItem {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRemoveYourAccessToThisItem");
			}
		}
		public static string AreYouSureYouWantToRestoreTheSelectedItems_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRestoreTheSelectedItems_Q");
			}
		}
		public static string AreYouSureYouWantToRevertToThisVersion_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRevertToThisVersion_Q");
			}
		}
		/// <summary>
		/// The underscores in this key are part of the literal. The getter substitutes no values
		/// into the returned text, so any placeholder the text contains has to be filled after this
		/// property returns.
		/// </summary>
		public static string AreYouSureYouWantToRunCustomActionAgainst_Rows_Q {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRunCustomActionAgainst_Rows_Q");
			}
		}
		public static string AreYouSureYouWantToRunThisUpdate {
			get {
				return resourceManager.GetString("AreYouSureYouWantToRunThisUpdate");
			}
		}
		/// <summary>
		/// The set and unset home-dashboard prompts are independent keys. Nothing here links them
		/// or checks that both have entries.
		/// </summary>
		public static string AreYouSureYouWantToSetThisAsYourHomeDashboard {
			get {
				return resourceManager.GetString("AreYouSureYouWantToSetThisAsYourHomeDashboard");
			}
		}
		public static string AreYouSureYouWantToUnsetYourHomeDashboard {
			get {
				return resourceManager.GetString("AreYouSureYouWantToUnsetYourHomeDashboard");
			}
		}
		public static string Arrows {
			get {
				return resourceManager.GetString("Arrows");
			}
		}
		/// <summary>
		/// An entry this short carries no context in its key, so every caller that reads AsAt gets
		/// the same text whatever the surrounding sentence.
		/// </summary>
		public static string AsAt {
			get {
				return resourceManager.GetString("AsAt");
			}
		}
		public static string Ascending {
			get {
				return resourceManager.GetString("Ascending");
			}
		}
		/// <summary>
		/// Like the other getters here, it is static and has no backing field, so there is nothing
		/// to initialise or reset between reads.
		/// </summary>
		public static string AsGroups {
			get {
				return resourceManager.GetString("AsGroups");
			}
		}
		public static string ASingleRule {
			get {
				return resourceManager.GetString("ASingleRule");
			}
		}
		/// <summary>
		/// Returns the raw message template. If the entry is missing, the result is null, and
		/// string.Format throws ArgumentNullException on a null format, so the failure surfaces in
		/// the formatting call.
		/// </summary>
		public static string ASpreadsheetAlreadyExistsWithName_CannotReplaceWithA_ {
			get {
				return resourceManager.GetString("ASpreadsheetAlreadyExistsWithName_CannotReplaceWithA_");
			}
		}
		/// <summary>
		/// Returns message text only. Reading it does not count columns or enforce that at least
		/// one exists.
		/// </summary>
		public static string AtLeastOneColumnIsRequired {
			get {
				return resourceManager.GetString("AtLeastOneColumnIsRequired");
			}
		}
		public static string AtLeastOneEntityMustBeSelected {
			get {
				return resourceManager.GetString("AtLeastOneEntityMustBeSelected");
			}
		}
		public static string AtLeastOneMeasureHasToBeVisible {
			get {
				return resourceManager.GetString("AtLeastOneMeasureHasToBeVisible");
			}
		}
		/// <summary>
		/// Each read calls GetString again. A loop that reads this property repeats the lookup on
		/// every pass, and storing it in a local first keeps one culture's text for the whole loop.
		/// </summary>
		public static string AtLeastOneOf {
			get {
				return resourceManager.GetString("AtLeastOneOf");
			}
		}
		public static string AtLeastOneVariableIsRequired {
			get {
				return resourceManager.GetString("AtLeastOneVariableIsRequired");
			}
		}
		/// <summary>
		/// A longer key that shares a prefix with AtLeastOneVariableIsRequired. Lookup is by the
		/// whole literal, so the shorter key never matches this entry.
		/// </summary>
		public static string AtLeastOneVariableIsRequiredForCalculationColumns {
			get {
				return resourceManager.GetString("AtLeastOneVariableIsRequiredForCalculationColumns");
			}
		}
		public static string ATotal {
			get {
				return resourceManager.GetString("ATotal");
			}
		}
		public static string AttachedToPostedTransactions {
			get {
				return resourceManager.GetString("AttachedToPostedTransactions");
			}
		}
		public static string Attachment {
			get {
				return resourceManager.GetString("Attachment");
			}
		}
		public static string Attachments {
			get {
				return resourceManager.GetString("Attachments");
			}
		}
		/// <summary>
		/// Attachments__ and Attachments are different keys. Trailing underscores count, so each
		/// needs its own entry.
		/// </summary>
		public static string Attachments__ {
			get {
				return resourceManager.GetString("Attachments__");
			}
		}
		public static string Attendee {
			get {
				return resourceManager.GetString("Attendee");
			}
		}
		public static string Attendees {
			get {
				return resourceManager.GetString("Attendees");
			}
		}
		/// <summary>
		/// Upper-case underscore keys sit beside PascalCase ones. By default a ResourceManager
		/// compares keys case-sensitively, so the literal's style must match the resource entry as
		/// written.
		/// </summary>
		public static string AT_LEAST_ONE_ENABLED_STATEMENT_IS_REQUIRED {
			get {
				return resourceManager.GetString("AT_LEAST_ONE_ENABLED_STATEMENT_IS_REQUIRED");
			}
		}
		/// <summary>
		/// Returns text only. No group count is checked when this property is read.
		/// </summary>
		public static string AT_LEAST_ONE_GROUP_REQUIRED {
			get {
				return resourceManager.GetString("AT_LEAST_ONE_GROUP_REQUIRED");
			}
		}
		public static string Audit {
			get {
				return resourceManager.GetString("Audit");
			}
		}
		public static string AuditLogs {
			get {
				return resourceManager.GetString("AuditLogs");
			}
		}
		/// <summary>
		/// Aug and August are separate entries. The short form is not cut from the long one at run
		/// time, so each language's resources supply both.
		/// </summary>
		public static string Aug {
			get {
				return resourceManager.GetString("Aug");
			}
		}
		public static string August {
			get {
				return resourceManager.GetString("August");
			}
		}
		/// <summary>
		/// The message text is returned regardless of whether any username is actually in use; this
		/// getter consults nothing but resourceManager.
		/// </summary>
		public static string AUserWithThisUsernameAlreadyExists {
			get {
				return resourceManager.GetString("AUserWithThisUsernameAlreadyExists");
			}
		}
		public static string AuthenticationType {
			get {
				return resourceManager.GetString("AuthenticationType");
			}
		}
		public static string Authorisation {
			get {
				return resourceManager.GetString("Authorisation");
			}
		}
		public static string AutoAxisScale {
			get {
				return resourceManager.GetString("AutoAxisScale");
			}
		}
		/// <summary>
		/// The returned string can be long, but it is still a single lookup with no concatenation
		/// from other keys.
		/// </summary>
		public static string AutogeneratedEmailMessageNotice {
			get {
				return resourceManager.GetString("AutogeneratedEmailMessageNotice");
			}
		}
		/// <summary>
		/// A label only. Reading it generates no password.
		/// </summary>
		public static string AutogeneratePassword {
			get {
				return resourceManager.GetString("AutogeneratePassword");
			}
		}
		public static string Automatic {
			get {
				return resourceManager.GetString("Automatic");
			}
		}
		public static string AutomaticallyCreateUserAccountIfNoneExists {
			get {
				return resourceManager.GetString("AutomaticallyCreateUserAccountIfNoneExists");
			}
		}
		/// <summary>
		/// Returns label text only. No number of days is read, parsed or validated here.
		/// </summary>
		public static string AutomaticExpiryDays {
			get {
				return resourceManager.GetString("AutomaticExpiryDays");
			}
		}
		public static string Available {
			get {
				return resourceManager.GetString("Available");
			}
		}
		/// <summary>
		/// Starts the Available...Only family of independent lookups. Supporting another query or
		/// chart kind in this wording means adding both a property and a resource entry.
		/// </summary>
		public static string AvailableForChartQueriesOnly {
			get {
				return resourceManager.GetString("AvailableForChartQueriesOnly");
			}
		}
		public static string AvailableForGridQueriesOnly {
			get {
				return resourceManager.GetString("AvailableForGridQueriesOnly");
			}
		}
		public static string AvailableForMapChartsOnly {
			get {
				return resourceManager.GetString("AvailableForMapChartsOnly");
			}
		}
		/// <summary>
		/// Its key shares words with AvailableForNonFinanceGridQueriesOnly but is a different
		/// literal, so the two can carry different translations.
		/// </summary>
		public static string AvailableForNestedQueriesAndNonFinanceGridQueriesOnly {
			get {
				return resourceManager.GetString("AvailableForNestedQueriesAndNonFinanceGridQueriesOnly");
			}
		}
		public static string AvailableForNonFinanceGridQueriesOnly {
			get {
				return resourceManager.GetString("AvailableForNonFinanceGridQueriesOnly");
			}
		}
		public static string AvailableForNonMapChartsOnly {
			get {
				return resourceManager.GetString("AvailableForNonMapChartsOnly");
			}
		}
		public static string Average {
			get {
				return resourceManager.GetString("Average");
			}
		}
		/// <summary>
		/// If no resource set for any culture in the fallback chain can be found at all, a
		/// ResourceManager throws MissingManifestResourceException here rather than returning null.
		/// </summary>
		public static string AVersionOfThisSolutionHasAlreadyBeenInstalled {
			get {
				return resourceManager.GetString("AVersionOfThisSolutionHasAlreadyBeenInstalled");
			}
		}
		/// <summary>
		/// Mirrors ASpreadsheetAlreadyExistsWithName_CannotReplaceWithA_ above with its own key, so
		/// changing the wording of one message leaves the other as it was.
		/// </summary>
		public static string A_AlreadyExistsWithName_CannotReplaceWithSpreadsheet {
			get {
				return resourceManager.GetString("A_AlreadyExistsWithName_CannotReplaceWithSpreadsheet");
			}
		}
		public static string A_CHILD_REBATE_CANNOT_BE_A_PARENT {
			get {
				return resourceManager.GetString("A_CHILD_REBATE_CANNOT_BE_A_PARENT");
			}
		}
		/// <summary>
		/// Returns fixed text. It does not compute any elapsed time.
		/// </summary>
		public static string A_few_seconds_ago {
			get {
				return resourceManager.GetString("A_few_seconds_ago");
			}
		}
		public static string Back {
			get {
				return resourceManager.GetString("Back");
			}
		}
		public static string BackgroundColour {
			get {
				return resourceManager.GetString("BackgroundColour");
			}
		}
		/// <summary>
		/// A display string under this key. It is not tied to any HTTP status value by this class.
		/// </summary>
		public static string BadRequest {
			get {
				return resourceManager.GetString("BadRequest");
			}
		}
		public static string Balance {
			get {
				return resourceManager.GetString("Balance");
			}
		}
		/// <summary>
		/// Balance, BalanceBroughtForward and BalanceSheet below are separate keys. A prefix match
		/// is never used, so each needs its own entry.
		/// </summary>
		public static string BalanceBroughtForward {
			get {
				return resourceManager.GetString("BalanceBroughtForward");
			}
		}
		public static string BalanceSheet {
			get {
				return resourceManager.GetString("BalanceSheet");
			}
		}
		public static string BalanceSheetExchangeRates {
			get {
				return resourceManager.GetString("BalanceSheetExchangeRates");
			}
		}
		public static string Band {
			get {
				return resourceManager.GetString("Band");
			}
		}
		public static string Bar {
			get {
				return resourceManager.GetString("Bar");
			}
		}
		/// <summary>
		/// Of the two bar-and-column messages, this key is the shorter and the next is the longer.
		/// Both are looked up by the full literal.
		/// </summary>
		public static string BarAndColumnChartsDoNotSupportThisMode {
			get {
				return resourceManager.GetString("BarAndColumnChartsDoNotSupportThisMode");
			}
		}
		public static string BarAndColumnChartsInMovingModeDoNotSupportMoreThanOneMeasure {
			get {
				return resourceManager.GetString("BarAndColumnChartsInMovingModeDoNotSupportMoreThanOneMeasure");
			}
		}
		public static string BarLine {
			get {
				return resourceManager.GetString("BarLine");
			}
		}
		public static string BasedOn {
			get {
				return resourceManager.GetString("BasedOn");
			}
		}
		/// <summary>
		/// BasedOnAndIncludes and BasedOnAndIncludesParentheses are distinct keys. This class never
		/// derives one from the other by adding brackets.
		/// </summary>
		public static string BasedOnAndIncludes {
			get {
				return resourceManager.GetString("BasedOnAndIncludes");
			}
		}
		public static string BasedOnAndIncludesParentheses {
			get {
				return resourceManager.GetString("BasedOnAndIncludesParentheses");
			}
		}
		public static string BasedOnSeasonalCalendar {
			get {
				return resourceManager.GetString("BasedOnSeasonalCalendar");
			}
		}
		/// <summary>
		/// The key keeps the all-caps URL. Under case-sensitive comparison, an entry named BaseUrl
		/// would not satisfy this lookup.
		/// </summary>
		public static string BaseURL {
			get {
				return resourceManager.GetString("BaseURL");
			}
		}
		public static string Basic {
			get {
				return resourceManager.GetString("Basic");
			}
		}
		public static string BasicAuth {
			get {
				return resourceManager.GetString("BasicAuth");
			}
		}
		public static string Basket {
			get {
				return resourceManager.GetString("Basket");
			}
		}
		public static string BasketAnalysis {
			get {
				return resourceManager.GetString("BasketAnalysis");
			}
		}
		/// <summary>
		/// Only the label text for this name comes back. The getter reads no identifier value.
		/// </summary>
		public static string BasketIdentifier {
			get {
				return resourceManager.GetString("BasketIdentifier");
			}
		}
		public static string Below {
			get {
				return resourceManager.GetString("Below");
			}
		}
		/// <summary>
		/// BelowCapitalised is its own entry rather than Below with an upper-cased first letter. No
		/// casing is computed from Below at run time.
		/// </summary>
		public static string BelowCapitalised {
			get {
				return resourceManager.GetString("BelowCapitalised");
			}
		}
		public static string BelowTheCurrentValueShow {
			get {
				return resourceManager.GetString("BelowTheCurrentValueShow");
			}
		}
		public static string BelowTheGroup {
			get {
				return resourceManager.GetString("BelowTheGroup");
			}
		}
		public static string Beta {
			get {
				return resourceManager.GetString("Beta");
			}
		}
		/// <summary>
		/// Returns a word only. No range comparison happens in this getter.
		/// </summary>
		public static string Between {
			get {
				return resourceManager.GetString("Between");
			}
		}
		public static string Block {
			get {
				return resourceManager.GetString("Block");
			}
		}
		public static string Blocked {
			get {
				return resourceManager.GetString("Blocked");
			}
		}
		public static string Blue {
			get {
				return resourceManager.GetString("Blue");
			}
		}
		/// <summary>
		/// Returns message text only. No licence check is made by reading this property.
		/// </summary>
		public static string BnfManagementLicenseRequired {
			get {
				return resourceManager.GetString("BnfManagementLicenseRequired");
			}
		}
		public static string BoldRows {
			get {
				return resourceManager.GetString("BoldRows");
			}
		}
		public static string Bookmark {
			get {
				return resourceManager.GetString("Bookmark");
			}
		}
		public static string Bookmarks {
			get {
				return resourceManager.GetString("Bookmarks");
			}
		}
		/// <summary>
		/// A display word under the key Boolean. It returns text and has no relation to
		/// System.Boolean beyond the shared spelling.
		/// </summary>
		public static string Boolean {
			get {
				return resourceManager.GetString("Boolean");
			}
		}
		public static string BorderColour {
			get {
				return resourceManager.GetString("BorderColour");
			}
		}
		public static string BorderHighlight {
			get {
				return resourceManager.GetString("BorderHighlight");
			}
		}
		public static string Bottom {
			get {
				return resourceManager.GetString("Bottom");
			}
		}
		public static string Bracket {
			get {
				return resourceManager.GetString("Bracket");
			}
		}
		public static string BracketBasis {
			get {
				return resourceManager.GetString("BracketBasis");
			}
		}
		/// <summary>
		/// BracketBasisParentheses and BracketBasis are separate entries, in the same pattern as
		/// the other ...Parentheses keys in this class.
		/// </summary>
		public static string BracketBasisParentheses {
			get {
				return resourceManager.GetString("BracketBasisParentheses");
			}
		}
		public static string BracketPeriod {
			get {
				return resourceManager.GetString("BracketPeriod");
			}
		}
		public static string BracketPeriodStart {
			get {
				return resourceManager.GetString("BracketPeriodStart");
			}
		}
		public static string Brackets {
			get {
				return resourceManager.GetString("Brackets");
			}
		}
		/// <summary>
		/// Returns the message only. It does not inspect any brackets or ranges.
		/// </summary>
		public static string BracketsAlreadyCoverAllRanges {
			get {
				return resourceManager.GetString("BracketsAlreadyCoverAllRanges");
			}
		}
		/// <summary>
		/// The A_And_ segment is part of the key literal and passes through verbatim. Nothing is
		/// inserted into the text by this getter.
		/// </summary>
		public static string BracketsCannotBeCreatedUntilA_And_AreSelected {
			get {
				return resourceManager.GetString("BracketsCannotBeCreatedUntilA_And_AreSelected");
			}
		}
		public static string BracketsCannotBeCreatedUntilTheRebateIsSaved {
			get {
				return resourceManager.GetString("BracketsCannotBeCreatedUntilTheRebateIsSaved");
			}
		}
		/// <summary>
		/// Returns fixed text. It does not query transactions to decide whether the message
		/// applies.
		/// </summary>
		public static string BracketsCannotBeEditedAsTheyAreReferencedByUnpostedTransactions {
			get {
				return resourceManager.GetString("BracketsCannotBeEditedAsTheyAreReferencedByUnpostedTransactions");
			}
		}
		public static string BracketSpanMethod {
			get {
				return resourceManager.GetString("BracketSpanMethod");
			}
		}
		public static string BRACKETS_MUST_FORM_SET {
			get {
				return resourceManager.GetString("BRACKETS_MUST_FORM_SET");
			}
		}
		/// <summary>
		/// The posted and unposted variants differ by a single word in the key. If both entries
		/// exist, reading the wrong one returns the wrong message without any error.
		/// </summary>
		public static string BRACKET_CANNOT_BE_DELETED_IT_IS_REFERENCED_BY_POSTED_TRANSACTIONS {
			get {
				return resourceManager.GetString("BRACKET_CANNOT_BE_DELETED_IT_IS_REFERENCED_BY_POSTED_TRANSACTIONS");
			}
		}
		public static string BRACKET_CANNOT_BE_DELETED_IT_IS_REFERENCED_BY_UNPOSTED_TRANSACTIONS {
			get {
				return resourceManager.GetString("BRACKET_CANNOT_BE_DELETED_IT_IS_REFERENCED_BY_UNPOSTED_TRANSACTIONS");
			}
		}
		/// <summary>
		/// Upper-case key like its neighbours. The literal is matched exactly as written.
		/// </summary>
		public static string BRACKET_IS_REFERENCED_BY_CALCULATION_RESULTS {
			get {
				return resourceManager.GetString("BRACKET_IS_REFERENCED_BY_CALCULATION_RESULTS");
			}
		}
		public static string Branch {
			get {
				return resourceManager.GetString("Branch");
			}
		}
		public static string Broken {
			get {
				return resourceManager.GetString("Broken");
			}
		}
		public static string Browser {
			get {
				return resourceManager.GetString("Browser");
			}
		}
		public static string Bubble {
			get {
				return resourceManager.GetString("Bubble");
			}
		}
		/// <summary>
		/// BubbleChartsDoNotSupportThisMode and the next key are independent, so a chart validator
		/// can show either without touching the other.
		/// </summary>
		public static string BubbleChartsDoNotSupportThisMode {
			get {
				return resourceManager.GetString("BubbleChartsDoNotSupportThisMode");
			}
		}
		/// <summary>
		/// Only text is returned. The getter does not count measures.
		/// </summary>
		public static string BubbleChartsRequireTwoOrMoreMeasures {
			get {
				return resourceManager.GetString("BubbleChartsRequireTwoOrMoreMeasures");
			}
		}
		public static string Budget {
			get {
				return resourceManager.GetString("Budget");
			}
		}
		public static string BudgetChooseStreamFor {
			get {
				return resourceManager.GetString("BudgetChooseStreamFor");
			}
		}
		public static string BudgetCreated {
			get {
				return resourceManager.GetString("BudgetCreated");
			}
		}
		public static string BudgetingAndForecasting {
			get {
				return resourceManager.GetString("BudgetingAndForecasting");
			}
		}
		public static string BudgetName {
			get {
				return resourceManager.GetString("BudgetName");
			}
		}
		/// <summary>
		/// Returns text, not a number. No maximum length is applied by reading this property.
		/// </summary>
		public static string BudgetNameMaxLength {
			get {
				return resourceManager.GetString("BudgetNameMaxLength");
			}
		}
		public static string BudgetPeriod {
			get {
				return resourceManager.GetString("BudgetPeriod");
			}
		}
		public static string Budgets {
			get {
				return resourceManager.GetString("Budgets");
			}
		}
		/// <summary>
		/// The key is used exactly as written. Changing its spelling in code without renaming the
		/// matching resource entry makes the lookup miss and return null.
		/// </summary>
		public static string BudgetsAandForecastsLowerCaseF {
			get {
				return resourceManager.GetString("BudgetsAandForecastsLowerCaseF");
			}
		}
		public static string BudgetsAndForecasts {
			get {
				return resourceManager.GetString("BudgetsAndForecasts");
			}
		}
		public static string BudgetsAndForecastsError {
			get {
				return resourceManager.GetString("BudgetsAndForecastsError");
			}
		}
		public static string BudgetsAndForecastsTask {
			get {
				return resourceManager.GetString("BudgetsAndForecastsTask");
			}
		}
		public static string BudgetsAndForecastsTasks {
			get {
				return resourceManager.GetString("BudgetsAndForecastsTasks");
			}
		}
		public static string BudgetsPeriod {
			get {
				return resourceManager.GetString("BudgetsPeriod");
			}
		}
		/// <summary>
		/// The underscore after Budget is part of the key, so an entry named
		/// BudgetChooseAtLeastOneStream would not be found.
		/// </summary>
		public static string Budget_ChooseAtLeastOneStream {
			get {
				return resourceManager.GetString("Budget_ChooseAtLeastOneStream");
			}
		}
		public static string Build {
			get {
				return resourceManager.GetString("Build");
			}
		}
		/// <summary>
		/// The build status keys from here on (requested, cancelled, failed, scheduled) are
		/// separate lookups. None of them reflects the real state of any build.
		/// </summary>
		public static string BuildCancellationRequested {
			get {
				return resourceManager.GetString("BuildCancellationRequested");
			}
		}
		public static string BuildCancelled {
			get {
				return resourceManager.GetString("BuildCancelled");
			}
		}
		public static string BuildDatabase {
			get {
				return resourceManager.GetString("BuildDatabase");
			}
		}
		public static string BuildDatabaseDeleted {
			get {
				return resourceManager.GetString("BuildDatabaseDeleted");
			}
		}
		public static string BuildDuration {
			get {
				return resourceManager.GetString("BuildDuration");
			}
		}
		/// <summary>
		/// Returns status text only. Nothing about an actual failure is read.
		/// </summary>
		public static string BuildFailed {
			get {
				return resourceManager.GetString("BuildFailed");
			}
		}
		public static string Building {
			get {
				return resourceManager.GetString("Building");
			}
		}
		public static string BuildLater {
			get {
				return resourceManager.GetString("BuildLater");
			}
		}
		public static string BuildLogs {
			get {
				return resourceManager.GetString("BuildLogs");
			}
		}
		public static string BuildNow {
			get {
				return resourceManager.GetString("BuildNow");
			}
		}
		/// <summary>
		/// BuildNowSentenceCase is a separate key from BuildNow. No case conversion of BuildNow's
		/// text happens here.
		/// </summary>
		public static string BuildNowSentenceCase {
			get {
				return resourceManager.GetString("BuildNowSentenceCase");
			}
		}
		public static string BuildProcessStarted {
			get {
				return resourceManager.GetString("BuildProcessStarted");
			}
		}
		public static string BuildReasons {
			get {
				return resourceManager.GetString("BuildReasons");
			}
		}
		public static string BuildScheduled {
			get {
				return resourceManager.GetString("BuildScheduled");
			}
		}
		public static string BuildsLastCalendarMonth {
			get {
				return resourceManager.GetString("BuildsLastCalendarMonth");
			}
		}
		/// <summary>
		/// The label's unit wording comes from the resource text. This getter performs no time
		/// conversion.
		/// </summary>
		public static string BuildTimeInMinutes {
			get {
				return resourceManager.GetString("BuildTimeInMinutes");
			}
		}
		public static string BulkChange {
			get {
				return resourceManager.GetString("BulkChange");
			}
		}
		public static string BulkUpdate {
			get {
				return resourceManager.GetString("BulkUpdate");
			}
		}
		public static string Bullet {
			get {
				return resourceManager.GetString("Bullet");
			}
		}
		public static string BulletChartsDoNotSupportThisMode {
			get {
				return resourceManager.GetString("BulletChartsDoNotSupportThisMode");
			}
		}
		/// <summary>
		/// This and BulletChartsOnlySupportOneVarianceStream below are independent. Each returns
		/// its own entry or null.
		/// </summary>
		public static string BulletChartsOnlySupportOneMeasure {
			get {
				return resourceManager.GetString("BulletChartsOnlySupportOneMeasure");
			}
		}
		public static string BulletChartsOnlySupportOneVarianceStream {
			get {
				return resourceManager.GetString("BulletChartsOnlySupportOneVarianceStream");
			}
		}
		public static string Bundle {
			get {
				return resourceManager.GetString("Bundle");
			}
		}
		public static string BusinessNote {
			get {
				return resourceManager.GetString("BusinessNote");
			}
		}
		/// <summary>
		/// A two-letter key with no context. The same entry serves every caller that reads By.
		/// </summary>
		public static string By {
			get {
				return resourceManager.GetString("By");
			}
		}
		public static string ByDate {
			get {
				return resourceManager.GetString("ByDate");
			}
		}
		public static string ByKey {
			get {
				return resourceManager.GetString("ByKey");
			}
		}
		/// <summary>
		/// Calculate, Calculated, Calculating and Calculation are four separate keys. The lookup
		/// never strips or adds suffixes to find a near match.
		/// </summary>
		public static string Calculate {
			get {
				return resourceManager.GetString("Calculate");
			}
		}
		public static string Calculated {
			get {
				return resourceManager.GetString("Calculated");
			}
		}
		public static string CalculatedMeasure {
			get {
				return resourceManager.GetString("CalculatedMeasure");
			}
		}
		public static string CalculatedTotal {
			get {
				return resourceManager.GetString("CalculatedTotal");
			}
		}
		public static string Calculating {
			get {
				return resourceManager.GetString("Calculating");
			}
		}
		public static string Calculation {
			get {
				return resourceManager.GetString("Calculation");
			}
		}
		/// <summary>
		/// Canceled here and Cancelled further down are separate keys with different spellings.
		/// Code showing one status has to read the same property each time to stay consistent.
		/// </summary>
		public static string CalculationCanceled {
			get {
				return resourceManager.GetString("CalculationCanceled");
			}
		}
		public static string CalculationCanceledByUser {
			get {
				return resourceManager.GetString("CalculationCanceledByUser");
			}
		}
		public static string CalculationCompletedSuccessfully {
			get {
				return resourceManager.GetString("CalculationCompletedSuccessfully");
			}
		}
		public static string CalculationDate {
			get {
				return resourceManager.GetString("CalculationDate");
			}
		}
		public static string CalculationDescription {
			get {
				return resourceManager.GetString("CalculationDescription");
			}
		}
		public static string CalculationFailed {
			get {
				return resourceManager.GetString("CalculationFailed");
			}
		}
		/// <summary>
		/// The posting and running messages that follow are fixed texts. Reading them does not
		/// check whether any calculation is in progress.
		/// </summary>
		public static string CalculationIsCurrentlyPosting {
			get {
				return resourceManager.GetString("CalculationIsCurrentlyPosting");
			}
		}
		public static string CalculationIsCurrentlyRunning {
			get {
				return resourceManager.GetString("CalculationIsCurrentlyRunning");
			}
		}
		public static string CalculationMethod {
			get {
				return resourceManager.GetString("CalculationMethod");
			}
		}
		public static string CalculationPeriod {
			get {
				return resourceManager.GetString("CalculationPeriod");
			}
		}
		/// <summary>
		/// The 12 is part of the key literal only. This getter enforces no limit on any period.
		/// </summary>
		public static string CalculationPeriodCannotBeGreaterThan12Months {
			get {
				return resourceManager.GetString("CalculationPeriodCannotBeGreaterThan12Months");
			}
		}
		/// <summary>
		/// A long key that must match its resource entry character for character. Any edit to
		/// either side alone breaks the lookup.
		/// </summary>
		public static string CalculationPeriodCannotSpanMultipleYearsIfBracketPeriodIsYear {
			get {
				return resourceManager.GetString("CalculationPeriodCannotSpanMultipleYearsIfBracketPeriodIsYear");
			}
		}
		public static string CalculationPostedSuccessfully {
			get {
				return resourceManager.GetString("CalculationPostedSuccessfully");
			}
		}
		public static string CalculationPrecision {
			get {
				return resourceManager.GetString("CalculationPrecision");
			}
		}
		public static string CalculationQueued {
			get {
				return resourceManager.GetString("CalculationQueued");
			}
		}
		public static string CalculationResults {
			get {
				return resourceManager.GetString("CalculationResults");
			}
		}
		/// <summary>
		/// This and CalculationRowsNotExpandableByLevel below are a pair with separate entries.
		/// Neither is derived from the other by negation.
		/// </summary>
		public static string CalculationRowsExpandableByLevel {
			get {
				return resourceManager.GetString("CalculationRowsExpandableByLevel");
			}
		}
		public static string CalculationRowsNotExpandableByLevel {
			get {
				return resourceManager.GetString("CalculationRowsNotExpandableByLevel");
			}
		}
		public static string CalculationRunning {
			get {
				return resourceManager.GetString("CalculationRunning");
			}
		}
		public static string Calculations {
			get {
				return resourceManager.GetString("Calculations");
			}
		}
		public static string CalculationStatus {
			get {
				return resourceManager.GetString("CalculationStatus");
			}
		}
		public static string CalculationStream {
			get {
				return resourceManager.GetString("CalculationStream");
			}
		}
		public static string CalculationSuccessful {
			get {
				return resourceManager.GetString("CalculationSuccessful");
			}
		}
		public static string CalculationType {
			get {
				return resourceManager.GetString("CalculationType");
			}
		}
		/// <summary>
		/// Another ...Parentheses variant with its own entry, separate from CalculationType.
		/// </summary>
		public static string CalculationTypeParentheses {
			get {
				return resourceManager.GetString("CalculationTypeParentheses");
			}
		}
		public static string CalculationValueScalar {
			get {
				return resourceManager.GetString("CalculationValueScalar");
			}
		}
		/// <summary>
		/// Upper-case key. With case-sensitive lookup, an entry named in any other casing would not
		/// match.
		/// </summary>
		public static string CALCULATION_SYNTAX_IS_NOT_VALID {
			get {
				return resourceManager.GetString("CALCULATION_SYNTAX_IS_NOT_VALID");
			}
		}
		public static string Calendar {
			get {
				return resourceManager.GetString("Calendar");
			}
		}
		public static string CalendarDays {
			get {
				return resourceManager.GetString("CalendarDays");
			}
		}
		public static string CalendarName {
			get {
				return resourceManager.GetString("CalendarName");
			}
		}
		public static string CalendarReferencedBy {
			get {
				return resourceManager.GetString("CalendarReferencedBy");
			}
		}
		public static string CalendarReferencedByPostedTransactions {
			get {
				return resourceManager.GetString("CalendarReferencedByPostedTransactions");
			}
		}
		public static string CalendarsInUse {
			get {
				return resourceManager.GetString("CalendarsInUse");
			}
		}
		/// <summary>
		/// Also text only. The getter does not count or check any monthly values.
		/// </summary>
		public static string CALENDAR_REQUIRES_TWELVE_MONTHLY_VALUES {
			get {
				return resourceManager.GetString("CALENDAR_REQUIRES_TWELVE_MONTHLY_VALUES");
			}
		}
		public static string CallType {
			get {
				return resourceManager.GetString("CallType");
			}
		}
		public static string Campaign {
			get {
				return resourceManager.GetString("Campaign");
			}
		}
		public static string CampaignDoesNotExist {
			get {
				return resourceManager.GetString("CampaignDoesNotExist");
			}
		}
		public static string Campaigns {
			get {
				return resourceManager.GetString("Campaigns");
			}
		}
		/// <summary>
		/// A common short label. Because every read is a fresh lookup, a change to CurrentUICulture
		/// takes effect on the next read with no cache to clear.
		/// </summary>
		public static string Cancel {
			get {
				return resourceManager.GetString("Cancel");
			}
		}
		public static string CancelCalculation {
			get {
				return resourceManager.GetString("CancelCalculation");
			}
		}
		public static string Canceled {
			get {
				return resourceManager.GetString("Canceled");
			}
		}
		public static string CancelFailed {
			get {
				return resourceManager.GetString("CancelFailed");
			}
		}
		/// <summary>
		/// The double-l spelling is a distinct key from Canceled above, and each returns its own
		/// entry.
		/// </summary>
		public static string Cancelled {
			get {
				return resourceManager.GetString("Cancelled");
			}
		}
		public static string Cancelling {
			get {
				return resourceManager.GetString("Cancelling");
			}
		}
		public static string CanEdit {
			get {
				return resourceManager.GetString("CanEdit");
			}
		}
		/// <summary>
		/// CanEdit_Q and CanEdit are separate entries. The suffix is matched as part of the key.
		/// </summary>
		public static string CanEdit_Q {
			get {
				return resourceManager.GetString("CanEdit_Q");
			}
		}
		public static string CannotAddScriptToUserUploadSource {
			get {
				return resourceManager.GetString("CannotAddScriptToUserUploadSource");
			}
		}
		public static string CannotAddTheSameDataItemAsANewItem {
			get {
				return resourceManager.GetString("CannotAddTheSameDataItemAsANewItem");
			}
		}
		/// <summary>
		/// The trailing _0 belongs to the key. The getter formats nothing, so any value insertion
		/// into this text happens after it returns.
		/// </summary>
		public static string CannotBeBefore_0 {
			get {
				return resourceManager.GetString("CannotBeBefore_0");
			}
		}
		public static string CannotCreateNewBracket {
			get {
				return resourceManager.GetString("CannotCreateNewBracket");
			}
		}
		public static string CannotDeleteBracket {
			get {
				return resourceManager.GetString("CannotDeleteBracket");
			}
		}
		/// <summary>
		/// Returns text only. It does not count rules or attempt any deletion.
		/// </summary>
		public static string CannotDeleteNRules {
			get {
				return resourceManager.GetString("CannotDeleteNRules");
			}
		}
		public static string CannotDeleteTheSharedUserUploadSource {
			get {
				return resourceManager.GetString("CannotDeleteTheSharedUserUploadSource");
			}
		}
		public static string CannotEditBracket {
			get {
				return resourceManager.GetString("CannotEditBracket");
			}
		}
		public static string CannotEditLockedItems {
			get {
				return resourceManager.GetString("CannotEditLockedItems");
			}
		}
		public static string CannotRenameSources {
			get {
				return resourceManager.GetString("CannotRenameSources");
			}
		}
		/// <summary>
		/// Returns the message only. No versions are compared here.
		/// </summary>
		public static string CannotRevertToAnIdenticalVersion {
			get {
				return resourceManager.GetString("CannotRevertToAnIdenticalVersion");
			}
		}
		public static string CannotSaveDashboardMessage {
			get {
				return resourceManager.GetString("CannotSaveDashboardMessage");
			}
		}
		public static string CannotUpdateSourceTypes {
			get {
				return resourceManager.GetString("CannotUpdateSourceTypes");
			}
		}
		/// <summary>
		/// This and the two CANNOT_ACCESS keys after it are looked up independently, so one missing
		/// entry makes only its own property return null.
		/// </summary>
		public static string CANNOT_ACCESS_THIS_USERS_ACCOUNTS {
			get {
				return resourceManager.GetString("CANNOT_ACCESS_THIS_USERS_ACCOUNTS");
			}
		}
		public static string CANNOT_ACCESS_THIS_USERS_ACTIVITIES {
			get {
				return resourceManager.GetString("CANNOT_ACCESS_THIS_USERS_ACTIVITIES");
			}
		}
		/// <summary>
		/// The final getter follows the same pattern as all the others: a static read-only property
		/// whose only work is one GetString call with its own key literal.
		/// </summary>
		public static string CANNOT_ACCESS_THIS_USERS_CONTACTS {
			get {
				return resourceManager.GetString("CANNOT_ACCESS_THIS_USERS_CONTACTS");
			}
		}
	}
}
