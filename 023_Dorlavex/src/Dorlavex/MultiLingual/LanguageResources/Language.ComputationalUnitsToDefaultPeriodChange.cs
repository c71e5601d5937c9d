/*
 * Exposes localized texts as read-only static string properties of Language, one per resource key,
 * and each getter passes a fixed key literal to the shared resourceManager and returns what
 * GetString yields. The only shared state is resourceManager itself. Nothing is stored in this
 * class, so the properties can be read in any order and each read repeats the lookup.
 * resourceManager must be non-null before the first read, or every getter throws
 * NullReferenceException. Entries are listed in ordinal case-insensitive order of their keys, and
 * a new entry keeps that order by going to its sorted place.
 */
using System;
using System.Resources;

namespace Dorlavex.MultiLingual.LanguageResources
{
	/// -----------------------------------------------------------
	///	<summary>
	///	  A strongly-typed resource class, for looking up localized 
	///	  strings, etc.
	///	  </summary>
	/// -----------------------------------------------------------
	public static partial class Language
	{
        /// <summary>
        /// The key literal "ComputationalUnits" is spelled exactly like the property name, as it is
        /// for every property below. Renaming only the property leaves the lookup unchanged, while
        /// editing only the literal points the property at a different resource entry.
        /// </summary>
        public static string ComputationalUnits
        {
            // GetString returns null rather than throwing when no entry has this key, so callers
            // must tolerate null. If the value stored under the key is not a string, GetString
            // throws InvalidOperationException instead.
            get { return resourceManager.GetString("ComputationalUnits"); }
        }

        /// <summary>
        /// The order compares uppercased characters, so ComputationalUnits comes before
        /// ComputerHostname: at the seventh letter, A (0x41) sorts below E (0x45).
        /// </summary>
        public static string ComputerHostname
        {
            // Nothing is cached here, so a changed value or culture that resourceManager honours
            // shows up on the next read without resetting anything in this class.
            get { return resourceManager.GetString("ComputerHostname"); }
        }

        public static string Condition
        {
            get { return resourceManager.GetString("Condition"); }
        }

        public static string ConditionalFormatting
        {
            get { return resourceManager.GetString("ConditionalFormatting"); }
        }

        public static string ConditionalFormattingColumnLockName
        {
            get { return resourceManager.GetString("ConditionalFormattingColumnLockName"); }
        }

        public static string ConditionalFormattingColumnLockPosition
        {
            get { return resourceManager.GetString("ConditionalFormattingColumnLockPosition"); }
        }

        public static string ConditionalFormattingColumnLockPositionSummary
        {
            get { return resourceManager.GetString("ConditionalFormattingColumnLockPositionSummary"); }
        }

        public static string ConditionalFormattingDisabled
        {
            get { return resourceManager.GetString("ConditionalFormattingDisabled"); }
        }

        /// <summary>
        /// The FS and IE suffixes are part of distinct keys. Nothing here chooses between this
        /// entry, ConditionalFormattingDisabledIE and ConditionalFormattingDisabled, so the caller
        /// decides which text applies.
        /// </summary>
        public static string ConditionalFormattingDisabledFS
        {
            get { return resourceManager.GetString("ConditionalFormattingDisabledFS"); }
        }

        public static string ConditionalFormattingDisabledIE
        {
            get { return resourceManager.GetString("ConditionalFormattingDisabledIE"); }
        }

        public static string ConditionalFormattingEdit
        {
            get { return resourceManager.GetString("ConditionalFormattingEdit"); }
        }

        public static string ConditionalFormattingEditWidgetToFix
        {
            get { return resourceManager.GetString("ConditionalFormattingEditWidgetToFix"); }
        }

        public static string ConditionalFormattingError
        {
            get { return resourceManager.GetString("ConditionalFormattingError"); }
        }

        public static string ConditionalFormattingNoOffsetPeriodWarning
        {
            get { return resourceManager.GetString("ConditionalFormattingNoOffsetPeriodWarning"); }
        }

        public static string ConditionalFormattingPeriodWarning
        {
            get { return resourceManager.GetString("ConditionalFormattingPeriodWarning"); }
        }

        /// <summary>
        /// ConditionalFormatting_Cap is its own resource entry and is not derived from
        /// ConditionalFormatting at runtime, so editing one text leaves the other unchanged. It
        /// sorts after ConditionalFormattingPeriodWarning because, once uppercased, '_' (0x5F)
        /// ranks above every letter (0x41 to 0x5A).
        /// </summary>
        public static string ConditionalFormatting_Cap
        {
            get { return resourceManager.GetString("ConditionalFormatting_Cap"); }
        }

        /// <summary>
        /// Conditions and Condition are separate keys. No plural forms are built in this class, so
        /// each resource set has to supply both entries.
        /// </summary>
        public static string Conditions
        {
            get { return resourceManager.GetString("Conditions"); }
        }

        public static string Confidence
        {
            get { return resourceManager.GetString("Confidence"); }
        }

        public static string Configuration
        {
            get { return resourceManager.GetString("Configuration"); }
        }

        public static string Confirm
        {
            get { return resourceManager.GetString("Confirm"); }
        }

        public static string ConfirmChanges
        {
            get { return resourceManager.GetString("ConfirmChanges"); }
        }

        public static string ConfirmDashboardExternalShare
        {
            get { return resourceManager.GetString("ConfirmDashboardExternalShare"); }
        }

        public static string ConfirmFavouriteExternalShare
        {
            get { return resourceManager.GetString("ConfirmFavouriteExternalShare"); }
        }

        public static string ConfirmPassword
        {
            get { return resourceManager.GetString("ConfirmPassword"); }
        }

        public static string ConfirmPasswordIsRequired
        {
            get { return resourceManager.GetString("ConfirmPasswordIsRequired"); }
        }

        public static string ConfirmUsersToUpdate
        {
            get { return resourceManager.GetString("ConfirmUsersToUpdate"); }
        }

        public static string ConfirmYourDecisionToUnsubscribeFrom
        {
            get { return resourceManager.GetString("ConfirmYourDecisionToUnsubscribeFrom"); }
        }

        public static string ConnectionFailed
        {
            // A null result behaves differently by use: "x" + ConnectionFailed evaluates to just
            // "x", but string.Format(ConnectionFailed, arg) throws ArgumentNullException because
            // the format argument is null.
            get { return resourceManager.GetString("ConnectionFailed"); }
        }

        public static string ConnectionString
        {
            get { return resourceManager.GetString("ConnectionString"); }
        }

        public static string ConnectionSuccessful
        {
            get { return resourceManager.GetString("ConnectionSuccessful"); }
        }

        public static string Connector
        {
            get { return resourceManager.GetString("Connector"); }
        }

        public static string ConnectorIsAlreadyRunning
        {
            get { return resourceManager.GetString("ConnectorIsAlreadyRunning"); }
        }

        /// <summary>
        /// The compiler never checks the key literal, so a one-character typo in this long key
        /// still builds and only shows up at runtime as a null string.
        /// </summary>
        public static string ConnectorIsAlreadyRunningAttemptingTrackCurrentRun
        {
            get { return resourceManager.GetString("ConnectorIsAlreadyRunningAttemptingTrackCurrentRun"); }
        }

        public static string ConsolidatedGroups
        {
            get { return resourceManager.GetString("ConsolidatedGroups"); }
        }

        public static string Contact
        {
            get { return resourceManager.GetString("Contact"); }
        }

        public static string ContactDoesNotExist
        {
            get { return resourceManager.GetString("ContactDoesNotExist"); }
        }

        public static string ContactHasBeenSetAsPrimary
        {
            get { return resourceManager.GetString("ContactHasBeenSetAsPrimary"); }
        }

        public static string ContactMethod
        {
            get { return resourceManager.GetString("ContactMethod"); }
        }

        public static string ContactMustBelongToAnAccount
        {
            get { return resourceManager.GetString("ContactMustBelongToAnAccount"); }
        }

        public static string Contacts
        {
            get { return resourceManager.GetString("Contacts"); }
        }

        public static string ContactSupport
        {
            get { return resourceManager.GetString("ContactSupport"); }
        }

        public static string ContactYourAdministrator
        {
            get { return resourceManager.GetString("ContactYourAdministrator"); }
        }

        public static string Contains
        {
            get { return resourceManager.GetString("Contains"); }
        }

        public static string ContextualHelp
        {
            get { return resourceManager.GetString("ContextualHelp"); }
        }

        public static string Continue
        {
            get { return resourceManager.GetString("Continue"); }
        }

        /// <summary>
        /// The _Q suffix belongs to the key, so Continue, ContinueCalculationWithinValidRange_Q and
        /// Continue_Q are three independent entries with no shared text.
        /// </summary>
        public static string ContinueCalculationWithinValidRange_Q
        {
            get { return resourceManager.GetString("ContinueCalculationWithinValidRange_Q"); }
        }

        public static string ContinueCalculationWithoutTheseRebates_Q
        {
            get { return resourceManager.GetString("ContinueCalculationWithoutTheseRebates_Q"); }
        }

        /// <summary>
        /// Continue_Q follows ContinueCalculationWithoutTheseRebates_Q because, after the common
        /// prefix CONTINUE, '_' (0x5F) outranks 'C' (0x43).
        /// </summary>
        public static string Continue_Q
        {
            get { return resourceManager.GetString("Continue_Q"); }
        }

        /// <summary>
        /// Inside the body of Language, an unqualified Convert now binds to this string property
        /// and not to System.Convert. Code added to the class must therefore write
        /// System.Convert.ToInt32(...) or similar to reach the converter.
        /// </summary>
        public static string Convert
        {
            get { return resourceManager.GetString("Convert"); }
        }

        public static string CoolBright
        {
            get { return resourceManager.GetString("CoolBright"); }
        }

        public static string CoolNeutral
        {
            get { return resourceManager.GetString("CoolNeutral"); }
        }

        public static string CopiedToClipboard
        {
            get { return resourceManager.GetString("CopiedToClipboard"); }
        }

        public static string Copy
        {
            get { return resourceManager.GetString("Copy"); }
        }

        public static string CopyFailed
        {
            get { return resourceManager.GetString("CopyFailed"); }
        }

        public static string CopyFrom
        {
            get { return resourceManager.GetString("CopyFrom"); }
        }

        public static string CopyIntoNewProfile
        {
            get { return resourceManager.GetString("CopyIntoNewProfile"); }
        }

        public static string CopyOfDefaultFilter
        {
            get { return resourceManager.GetString("CopyOfDefaultFilter"); }
        }

        public static string CopyPersonalFavourites
        {
            get { return resourceManager.GetString("CopyPersonalFavourites"); }
        }

        public static string CopyProfileFromAnotherUser
        {
            get { return resourceManager.GetString("CopyProfileFromAnotherUser"); }
        }

        public static string CopyRestrictionsFromParent_OrKeepTheExistingOnes
        {
            get { return resourceManager.GetString("CopyRestrictionsFromParent_OrKeepTheExistingOnes"); }
        }

        public static string CopySuccessful
        {
            get { return resourceManager.GetString("CopySuccessful"); }
        }

        public static string CorrectTheGapBetweenFixedAmountBrackets
        {
            get { return resourceManager.GetString("CorrectTheGapBetweenFixedAmountBrackets"); }
        }

        public static string CorrectTheGapBetweenTheBrackets
        {
            get { return resourceManager.GetString("CorrectTheGapBetweenTheBrackets"); }
        }

        /// <summary>
        /// The double underscore makes this a third key beside CorrectTheGapBetweenTheBrackets and
        /// CorrectTheGapBetweenFixedAmountBrackets. It sorts after both because '_' ranks above 'T'
        /// and 'F'. The Overlap entries below repeat the same three-key pattern.
        /// </summary>
        public static string CorrectTheGapBetween__Brackets
        {
            get { return resourceManager.GetString("CorrectTheGapBetween__Brackets"); }
        }

        public static string CorrectTheOverlapOfFixedAmountBrackets
        {
            get { return resourceManager.GetString("CorrectTheOverlapOfFixedAmountBrackets"); }
        }

        public static string CorrectTheOverlapOfTheBrackets
        {
            get { return resourceManager.GetString("CorrectTheOverlapOfTheBrackets"); }
        }

        public static string CorrectTheOverlapOf__Brackets
        {
            get { return resourceManager.GetString("CorrectTheOverlapOf__Brackets"); }
        }

        public static string CouldNotDeleteMultipleRules
        {
            get { return resourceManager.GetString("CouldNotDeleteMultipleRules"); }
        }

        public static string CouldNotDeriveColumnNames
        {
            get { return resourceManager.GetString("CouldNotDeriveColumnNames"); }
        }

        public static string CouldNotGetSelectedDimensionEntities
        {
            get { return resourceManager.GetString("CouldNotGetSelectedDimensionEntities"); }
        }

        public static string CouldNotSaveColumnMappingsForThisItem
        {
            get { return resourceManager.GetString("CouldNotSaveColumnMappingsForThisItem"); }
        }

        public static string Count
        {
            get { return resourceManager.GetString("Count"); }
        }

        public static string CountIsDropped
        {
            get { return resourceManager.GetString("CountIsDropped"); }
        }

        public static string CountMeasures
        {
            get { return resourceManager.GetString("CountMeasures"); }
        }

        /// <summary>
        /// CountMeasure_SearchNotAvailable follows CountMeasures: the thirteenth character is '_'
        /// (0x5F) against 'S' (0x53), so the underscore key sorts later.
        /// </summary>
        public static string CountMeasure_SearchNotAvailable
        {
            get { return resourceManager.GetString("CountMeasure_SearchNotAvailable"); }
        }

        public static string Country
        {
            get { return resourceManager.GetString("Country"); }
        }

        public static string CountSumAverage
        {
            get { return resourceManager.GetString("CountSumAverage"); }
        }

        public static string Create
        {
            get { return resourceManager.GetString("Create"); }
        }

        public static string CreateAccount
        {
            get { return resourceManager.GetString("CreateAccount"); }
        }

        public static string CreateAlert
        {
            get { return resourceManager.GetString("CreateAlert"); }
        }

        /// <summary>
        /// No case conversion happens in these getters, so each _LC key (CreateAlert_LC,
        /// CRMDeleted_LC, CRMMappings_LC, CRMPicklists_LC, CustomActions_LC) returns its stored
        /// text verbatim, independent of its partner without the suffix.
        /// </summary>
        public static string CreateAlert_LC
        {
            get { return resourceManager.GetString("CreateAlert_LC"); }
        }

        public static string CreateAndSubscribe
        {
            get { return resourceManager.GetString("CreateAndSubscribe"); }
        }

        public static string CreateBudget
        {
            get { return resourceManager.GetString("CreateBudget"); }
        }

        public static string CreateCampaign
        {
            get { return resourceManager.GetString("CreateCampaign"); }
        }

        public static string Created
        {
            // Created comes before CreateDatabase. A case-sensitive ordinal sort would reverse
            // them, since 'D' (0x44) < 'd' (0x64), but uppercased, CREATED is a prefix of
            // CREATEDATABASE and so sorts first.
            get { return resourceManager.GetString("Created"); }
        }

        public static string CreateDatabase
        {
            get { return resourceManager.GetString("CreateDatabase"); }
        }

        public static string CreatedBy
        {
            get { return resourceManager.GetString("CreatedBy"); }
        }

        public static string CreatedOn
        {
            get { return resourceManager.GetString("CreatedOn"); }
        }

        public static string CreateGroup
        {
            get { return resourceManager.GetString("CreateGroup"); }
        }

        public static string CreateNewFilter
        {
            get { return resourceManager.GetString("CreateNewFilter"); }
        }

        public static string CreatePDF
        {
            get { return resourceManager.GetString("CreatePDF"); }
        }

        public static string CreateSolution
        {
            get { return resourceManager.GetString("CreateSolution"); }
        }

        /// <summary>
        /// Create_ is a separate key from Create. It sorts after CreateSolution because '_'
        /// outranks 'S', and before Creating because the sixth letter E precedes I.
        /// </summary>
        public static string Create_
        {
            get { return resourceManager.GetString("Create_"); }
        }

        public static string Creating
        {
            get { return resourceManager.GetString("Creating"); }
        }

        public static string CreatingBudget
        {
            get { return resourceManager.GetString("CreatingBudget"); }
        }

        public static string CreatingBudgetFailed
        {
            get { return resourceManager.GetString("CreatingBudgetFailed"); }
        }

        /// <summary>
        /// The all-caps identifier does not change its position: CRM follows CreatingBudgetFailed
        /// because, uppercased, the third letters compare E (0x45) &lt; M (0x4D).
        /// </summary>
        public static string CRM
        {
            get { return resourceManager.GetString("CRM"); }
        }

        public static string CRMCount
        {
            get { return resourceManager.GetString("CRMCount"); }
        }

        public static string CRMCustomisations
        {
            get { return resourceManager.GetString("CRMCustomisations"); }
        }

        public static string CRMDeleted
        {
            get { return resourceManager.GetString("CRMDeleted"); }
        }

        public static string CRMDeleted_LC
        {
            get { return resourceManager.GetString("CRMDeleted_LC"); }
        }

        public static string CRMLicence
        {
            get { return resourceManager.GetString("CRMLicence"); }
        }

        public static string CRMMappings
        {
            get { return resourceManager.GetString("CRMMappings"); }
        }

        public static string CRMMappings_LC
        {
            get { return resourceManager.GetString("CRMMappings_LC"); }
        }

        public static string CRMPicklists
        {
            get { return resourceManager.GetString("CRMPicklists"); }
        }

        public static string CRMPicklists_LC
        {
            get { return resourceManager.GetString("CRMPicklists_LC"); }
        }

        public static string CRMRestrictions
        {
            get { return resourceManager.GetString("CRMRestrictions"); }
        }

        public static string CRMSettings
        {
            get { return resourceManager.GetString("CRMSettings"); }
        }

        public static string CRMTables
        {
            get { return resourceManager.GetString("CRMTables"); }
        }

        public static string CRMTeams
        {
            get { return resourceManager.GetString("CRMTeams"); }
        }

        /// <summary>
        /// CRM_DB follows CRMTeams: at the fourth character, 'T' (0x54) ranks below '_' (0x5F).
        /// </summary>
        public static string CRM_DB
        {
            get { return resourceManager.GetString("CRM_DB"); }
        }

        public static string CRM_LICENCE_COUNT_EXCEEDED
        {
            // By default GetString compares names case-sensitively, so this upper-case literal
            // must match the entry's casing exactly. A literal such as
            // "Crm_Licence_Count_Exceeded" would return null.
            get { return resourceManager.GetString("CRM_LICENCE_COUNT_EXCEEDED"); }
        }

        public static string CRM_RESTRICTION_INFORMATION
        {
            get { return resourceManager.GetString("CRM_RESTRICTION_INFORMATION"); }
        }

        public static string CSV
        {
            get { return resourceManager.GetString("CSV"); }
        }

        public static string Cumulative
        {
            get { return resourceManager.GetString("Cumulative"); }
        }

        public static string Cumulatively
        {
            get { return resourceManager.GetString("Cumulatively"); }
        }

        public static string CUMULATIVE_PERIOD_SHOULD_BE_CALCULATION_PERIOD_FOR_GROWTH_RULES_BASED_ON_CALCULATION_PERIOD
        {
            // This key follows Cumulatively because, after CUMULATIVE, '_' outranks 'L'. The full
            // phrase must appear identically in the property name and in the literal.
            get { return resourceManager.GetString("CUMULATIVE_PERIOD_SHOULD_BE_CALCULATION_PERIOD_FOR_GROWTH_RULES_BASED_ON_CALCULATION_PERIOD"); }
        }

        public static string CUMULATIVE_PERIOD_SHOULD_BE_YEAR_FOR_GROWTH_RULES_NOT_BASED_ON_CALCULATION_PERIOD
        {
            get { return resourceManager.GetString("CUMULATIVE_PERIOD_SHOULD_BE_YEAR_FOR_GROWTH_RULES_NOT_BASED_ON_CALCULATION_PERIOD"); }
        }

        public static string CurrencyColumnsPeriodRows
        {
            get { return resourceManager.GetString("CurrencyColumnsPeriodRows"); }
        }

        public static string CurrencyFormat
        {
            get { return resourceManager.GetString("CurrencyFormat"); }
        }

        public static string CurrencySettingsForDatabase
        {
            get { return resourceManager.GetString("CurrencySettingsForDatabase"); }
        }

        public static string CurrencySettingsHaveChanged
        {
            get { return resourceManager.GetString("CurrencySettingsHaveChanged"); }
        }

        public static string CurrencySettingsWithEllipsis
        {
            get { return resourceManager.GetString("CurrencySettingsWithEllipsis"); }
        }

        public static string CurrencySymbol
        {
            get { return resourceManager.GetString("CurrencySymbol"); }
        }

        public static string Current
        {
            get { return resourceManager.GetString("Current"); }
        }

        public static string CurrentCalculationStarted__
        {
            // The trailing double underscore is part of the key. Trimming it from the literal
            // would look up a different, probably absent entry and return null.
            get { return resourceManager.GetString("CurrentCalculationStarted__"); }
        }

        public static string CurrentCode
        {
            get { return resourceManager.GetString("CurrentCode"); }
        }

        public static string CurrentMonth
        {
            get { return resourceManager.GetString("CurrentMonth"); }
        }

        public static string CurrentPassword
        {
            get { return resourceManager.GetString("CurrentPassword"); }
        }

        public static string CurrentPasswordIsRequired
        {
            get { return resourceManager.GetString("CurrentPasswordIsRequired"); }
        }

        public static string CurrentPeriod
        {
            get { return resourceManager.GetString("CurrentPeriod"); }
        }

        public static string CurrentSQL
        {
            get { return resourceManager.GetString("CurrentSQL"); }
        }

        public static string CurrentStatus
        {
            get { return resourceManager.GetString("CurrentStatus"); }
        }

        public static string CurrentStorageUploadedStagingDB
        {
            get { return resourceManager.GetString("CurrentStorageUploadedStagingDB"); }
        }

        public static string CurrentYearEarnings
        {
            get { return resourceManager.GetString("CurrentYearEarnings"); }
        }

        public static string Custom
        {
            get { return resourceManager.GetString("Custom"); }
        }

        public static string CustomAction
        {
            get { return resourceManager.GetString("CustomAction"); }
        }

        public static string CustomActionCodeDidNotMatchLatestHistory
        {
            get { return resourceManager.GetString("CustomActionCodeDidNotMatchLatestHistory"); }
        }

        public static string CustomActionDatabase
        {
            get { return resourceManager.GetString("CustomActionDatabase"); }
        }

        public static string CustomActionHadNoHistory
        {
            get { return resourceManager.GetString("CustomActionHadNoHistory"); }
        }

        public static string CustomActionIsPartOfASolution
        {
            get { return resourceManager.GetString("CustomActionIsPartOfASolution"); }
        }

        public static string CustomActions
        {
            get { return resourceManager.GetString("CustomActions"); }
        }

        public static string CustomActionsDialogTitle
        {
            get { return resourceManager.GetString("CustomActionsDialogTitle"); }
        }

        public static string CustomActions_LC
        {
            // CustomActions_LC follows CustomActionsDialogTitle because 'D' (0x44) ranks below '_'
            // (0x5F) after the shared prefix CUSTOMACTIONS.
            get { return resourceManager.GetString("CustomActions_LC"); }
        }

        public static string CustomerDimension
        {
            get { return resourceManager.GetString("CustomerDimension"); }
        }

        public static string CustomerSupportDesk
        {
            get { return resourceManager.GetString("CustomerSupportDesk"); }
        }

        public static string CustomExport
        {
            // Case is ignored when ordering, so CustomExport and CustomerSupportDesk tie through
            // CUSTOME, and R < X then places CustomerSupportDesk first.
            get { return resourceManager.GetString("CustomExport"); }
        }

        public static string Customisation
        {
            get { return resourceManager.GetString("Customisation"); }
        }

        public static string Customisations
        {
            get { return resourceManager.GetString("Customisations"); }
        }

        public static string CustomiseStatements
        {
            get { return resourceManager.GetString("CustomiseStatements"); }
        }

        public static string CustomizeColumns
        {
            // CustomizeColumns and CustomiseStatements differ in spelling and are unrelated keys;
            // Z > S puts this one after CustomiseStatements and Customisations.
            get { return resourceManager.GetString("CustomizeColumns"); }
        }

        public static string CustomMode
        {
            get { return resourceManager.GetString("CustomMode"); }
        }

        public static string CustomModeDialog_DuplicateColumns_Description
        {
            get { return resourceManager.GetString("CustomModeDialog_DuplicateColumns_Description"); }
        }

        public static string CustomModeDialog_DuplicateColumns_Summary
        {
            get { return resourceManager.GetString("CustomModeDialog_DuplicateColumns_Summary"); }
        }

        public static string CustomModeDialog_NoDataColumns_Description
        {
            get { return resourceManager.GetString("CustomModeDialog_NoDataColumns_Description"); }
        }

        public static string CustomModeDialog_NoDataColumns_Summary
        {
            get { return resourceManager.GetString("CustomModeDialog_NoDataColumns_Summary"); }
        }

        public static string CustomPeriod
        {
            get { return resourceManager.GetString("CustomPeriod"); }
        }

        public static string CustomProperties
        {
            get { return resourceManager.GetString("CustomProperties"); }
        }

        public static string CustomSortOrder
        {
            get { return resourceManager.GetString("CustomSortOrder"); }
        }

        public static string CustomViews
        {
            get { return resourceManager.GetString("CustomViews"); }
        }

        public static string Custom_0_
        {
            // The key Custom_0_ is used exactly as written. It sorts after CustomViews because '_'
            // ranks above 'V'.
            get { return resourceManager.GetString("Custom_0_"); }
        }

        public static string Cyan
        {
            get { return resourceManager.GetString("Cyan"); }
        }

        public static string CYCLIC_DEPENDENCY_FOUND_FOR_IDENTIFIERS
        {
            // The upper-case key follows Cyan because, uppercased, CYA < CYC at the third letter.
            get { return resourceManager.GetString("CYCLIC_DEPENDENCY_FOUND_FOR_IDENTIFIERS"); }
        }

        public static string Daily
        {
            get { return resourceManager.GetString("Daily"); }
        }

        public static string DailyAverage
        {
            get { return resourceManager.GetString("DailyAverage"); }
        }

        public static string Dashboard
        {
            get { return resourceManager.GetString("Dashboard"); }
        }

        public static string DashboardDeletedSuccessfully
        {
            get { return resourceManager.GetString("DashboardDeletedSuccessfully"); }
        }

        public static string DashboardDoesNotExist
        {
            get { return resourceManager.GetString("DashboardDoesNotExist"); }
        }

        public static string DashboardFilter
        {
            get { return resourceManager.GetString("DashboardFilter"); }
        }

        public static string DashboardIDNotProvided
        {
            get { return resourceManager.GetString("DashboardIDNotProvided"); }
        }

        public static string DashboardIsPartOfASolution
        {
            get { return resourceManager.GetString("DashboardIsPartOfASolution"); }
        }

        public static string DashboardLineDoesNotExist
        {
            get { return resourceManager.GetString("DashboardLineDoesNotExist"); }
        }

        public static string Dashboards
        {
            get { return resourceManager.GetString("Dashboards"); }
        }

        public static string DashboardUnavailableForUsers_
        {
            // This key and DashboardUnavailableFor_Users differ only in where the underscore sits,
            // so they are distinct entries. Swapping the two literals would silently swap the
            // texts and still compile.
            get { return resourceManager.GetString("DashboardUnavailableForUsers_"); }
        }

        public static string DashboardUnavailableFor_Users
        {
            // It sorts after DashboardUnavailableForUsers_ because, after DASHBOARDUNAVAILABLEFOR,
            // 'U' ranks below '_'.
            get { return resourceManager.GetString("DashboardUnavailableFor_Users"); }
        }

        public static string DashboardURL
        {
            get { return resourceManager.GetString("DashboardURL"); }
        }

        public static string DashboardURLNotConfigured
        {
            get { return resourceManager.GetString("DashboardURLNotConfigured"); }
        }

        /// <summary>
        /// Dashboard_IsPartOfASolution is a different key from DashboardIsPartOfASolution. It sorts
        /// after DashboardURLNotConfigured because '_' ranks above 'U' after DASHBOARD.
        /// </summary>
        public static string Dashboard_IsPartOfASolution
        {
            get { return resourceManager.GetString("Dashboard_IsPartOfASolution"); }
        }

        public static string Dashboard_QueryWidgetIsBroken
        {
            get { return resourceManager.GetString("Dashboard_QueryWidgetIsBroken"); }
        }

        public static string Data
        {
            get { return resourceManager.GetString("Data"); }
        }

        public static string Database
        {
            get { return resourceManager.GetString("Database"); }
        }

        public static string DatabaseAvailable_Notification
        {
            get { return resourceManager.GetString("DatabaseAvailable_Notification"); }
        }

        public static string DatabaseBuildFailure
        {
            get { return resourceManager.GetString("DatabaseBuildFailure"); }
        }

        public static string DatabaseBuildFailure_Notification
        {
            get { return resourceManager.GetString("DatabaseBuildFailure_Notification"); }
        }

        public static string DatabaseBuilding_Notification
        {
            get { return resourceManager.GetString("DatabaseBuilding_Notification"); }
        }

        public static string DatabaseBuildQueued_Notification
        {
            get { return resourceManager.GetString("DatabaseBuildQueued_Notification"); }
        }

        public static string DatabaseBuildSuccessful
        {
            get { return resourceManager.GetString("DatabaseBuildSuccessful"); }
        }

        public static string DatabaseCreated
        {
            get { return resourceManager.GetString("DatabaseCreated"); }
        }

        public static string DatabaseDefault
        {
            get { return resourceManager.GetString("DatabaseDefault"); }
        }

        public static string DatabaseDesignCommentSuccessfullyUpdated
        {
            get { return resourceManager.GetString("DatabaseDesignCommentSuccessfullyUpdated"); }
        }

        public static string DatabaseDoesNotExist
        {
            get { return resourceManager.GetString("DatabaseDoesNotExist"); }
        }

        public static string DatabaseHasBeenQueuedForBuild
        {
            get { return resourceManager.GetString("DatabaseHasBeenQueuedForBuild"); }
        }

        public static string DatabaseHasHadNoActivityInPast28Days
        {
            get { return resourceManager.GetString("DatabaseHasHadNoActivityInPast28Days"); }
        }

        public static string DatabaseHasNeverBeenBuilt
        {
            get { return resourceManager.GetString("DatabaseHasNeverBeenBuilt"); }
        }

        public static string DatabaseId
        {
            get { return resourceManager.GetString("DatabaseId"); }
        }

        public static string DatabaseInfo
        {
            get { return resourceManager.GetString("DatabaseInfo"); }
        }

        public static string DatabaseIsEstimatedToFinishBuildingSoon
        {
            get { return resourceManager.GetString("DatabaseIsEstimatedToFinishBuildingSoon"); }
        }

        public static string DatabaseIsPartOfASolution
        {
            // CustomActionIsPartOfASolution, DashboardIsPartOfASolution and this entry share a
            // phrase but are separate keys. Changing one translation does not affect the others.
            get { return resourceManager.GetString("DatabaseIsPartOfASolution"); }
        }

        public static string DatabaseIsUnavailable
        {
            get { return resourceManager.GetString("DatabaseIsUnavailable"); }
        }

        public static string DatabaseMappingWarning
        {
            get { return resourceManager.GetString("DatabaseMappingWarning"); }
        }

        public static string DatabaseMappingWarningMessage
        {
            get { return resourceManager.GetString("DatabaseMappingWarningMessage"); }
        }

        public static string DatabaseReport
        {
            get { return resourceManager.GetString("DatabaseReport"); }
        }

        public static string Databases
        {
            get { return resourceManager.GetString("Databases"); }
        }

        public static string DatabaseSearch
        {
            get { return resourceManager.GetString("DatabaseSearch"); }
        }

        public static string DatabaseSetting
        {
            get { return resourceManager.GetString("DatabaseSetting"); }
        }

        public static string DatabaseStatistics
        {
            get { return resourceManager.GetString("DatabaseStatistics"); }
        }

        public static string DatabaseSuccessfullySaved
        {
            get { return resourceManager.GetString("DatabaseSuccessfullySaved"); }
        }

        public static string DatabaseSuspendedDueToNeverBeenUsed
        {
            get { return resourceManager.GetString("DatabaseSuspendedDueToNeverBeenUsed"); }
        }

        public static string DatabaseSuspendedNotUsedSince
        {
            get { return resourceManager.GetString("DatabaseSuspendedNotUsedSince"); }
        }

        public static string DatabaseType
        {
            get { return resourceManager.GetString("DatabaseType"); }
        }

        public static string DatabaseValuesMayBeOutOfDateUntilRebuild
        {
            get { return resourceManager.GetString("DatabaseValuesMayBeOutOfDateUntilRebuild"); }
        }

        public static string DatabaseWasExpectedToFinishBuildingXMinutesAgo
        {
            get { return resourceManager.GetString("DatabaseWasExpectedToFinishBuildingXMinutesAgo"); }
        }

        public static string DatabaseWasLastBuiltOnAndValuesMayBeOutOfDate
        {
            get { return resourceManager.GetString("DatabaseWasLastBuiltOnAndValuesMayBeOutOfDate"); }
        }

        public static string DATABASE_CANNOT_BE_SAVED_AGAINST_NON_QUERY_CUSTOM_ACTION
        {
            // This key sits between DatabaseWasLastBuiltOnAndValuesMayBeOutOfDate and
            // Database_IsPartOfASolution: 'W' ranks below '_', and after DATABASE_ the letter C
            // precedes I.
            get { return resourceManager.GetString("DATABASE_CANNOT_BE_SAVED_AGAINST_NON_QUERY_CUSTOM_ACTION"); }
        }

        public static string Database_IsPartOfASolution
        {
            // Database_IsPartOfASolution and DatabaseIsPartOfASolution resolve to different
            // entries, so a caller using the wrong property receives the other text or null.
            get { return resourceManager.GetString("Database_IsPartOfASolution"); }
        }

        public static string DataFilters
        {
            get { return resourceManager.GetString("DataFilters"); }
        }

        public static string DataIsNotAccessible
        {
            get { return resourceManager.GetString("DataIsNotAccessible"); }
        }

        public static string DataIsUnavailableRefreshAndTryAgain
        {
            get { return resourceManager.GetString("DataIsUnavailableRefreshAndTryAgain"); }
        }

        public static string DataItemHasAlreadyBeenAddedToTheDimension_
        {
            // The trailing underscore belongs to both this key and
            // DataItemHasAlreadyBeenAddedToTheStream_. Both precede DataItemHasBeenAdded because A
            // < B after DATAITEMHAS.
            get { return resourceManager.GetString("DataItemHasAlreadyBeenAddedToTheDimension_"); }
        }

        public static string DataItemHasAlreadyBeenAddedToTheStream_
        {
            get { return resourceManager.GetString("DataItemHasAlreadyBeenAddedToTheStream_"); }
        }

        public static string DataItemHasBeenAdded
        {
            get { return resourceManager.GetString("DataItemHasBeenAdded"); }
        }

        public static string DataItemIsMissing
        {
            get { return resourceManager.GetString("DataItemIsMissing"); }
        }

        public static string DataItem_ContainsDuplicatedMappingsTo_
        {
            // DataItem_ContainsDuplicatedMappingsTo_ follows DataItemIsMissing because 'I' ranks
            // below '_' after DATAITEM.
            get { return resourceManager.GetString("DataItem_ContainsDuplicatedMappingsTo_"); }
        }

        public static string DataLastUpdated
        {
            get { return resourceManager.GetString("DataLastUpdated"); }
        }

        public static string Date
        {
            get { return resourceManager.GetString("Date"); }
        }

        public static string DateColumn
        {
            get { return resourceManager.GetString("DateColumn"); }
        }

        public static string DateDatetimeFormatting
        {
            get { return resourceManager.GetString("DateDatetimeFormatting"); }
        }

        public static string DateExported
        {
            get { return resourceManager.GetString("DateExported"); }
        }

        public static string DateFormat
        {
            get { return resourceManager.GetString("DateFormat"); }
        }

        /// <summary>
        /// DateFormat, DateFormatANSI, DateFormatUK and DateFormatUSA are four independent entries.
        /// This class does no selection among them, so any choice of format text happens in the
        /// caller.
        /// </summary>
        public static string DateFormatANSI
        {
            get { return resourceManager.GetString("DateFormatANSI"); }
        }

        public static string DateFormatUK
        {
            get { return resourceManager.GetString("DateFormatUK"); }
        }

        public static string DateFormatUSA
        {
            get { return resourceManager.GetString("DateFormatUSA"); }
        }

        public static string DateInstalled
        {
            get { return resourceManager.GetString("DateInstalled"); }
        }

        public static string DateLastPosted
        {
            get { return resourceManager.GetString("DateLastPosted"); }
        }

        public static string DateTime
        {
            // Within Language, an unqualified DateTime now names this string property, not
            // System.DateTime. Code added to the class must write System.DateTime.Now, because
            // DateTime.Now would not compile here.
            get { return resourceManager.GetString("DateTime"); }
        }

        public static string DateUpdated
        {
            get { return resourceManager.GetString("DateUpdated"); }
        }

        public static string DateValueIsIncorrect
        {
            get { return resourceManager.GetString("DateValueIsIncorrect"); }
        }

        public static string Day
        {
            get { return resourceManager.GetString("Day"); }
        }

        public static string DayOfWeek
        {
            // Like DateTime, this property hides System.DayOfWeek inside the class body, so enum
            // values there need the qualified form System.DayOfWeek.Monday.
            get { return resourceManager.GetString("DayOfWeek"); }
        }

        public static string Days
        {
            get { return resourceManager.GetString("Days"); }
        }

        public static string DAYSINPERIOD_IS_NOT_COMPATIBLE_WITH_BALANCE_SHEET
        {
            // DAYSINPERIOD_IS_NOT_COMPATIBLE_WITH_BALANCE_SHEET falls between Days and
            // DaysToRetainSnapshots: DAYS is a prefix and sorts first, then I (0x49) < T (0x54).
            get { return resourceManager.GetString("DAYSINPERIOD_IS_NOT_COMPATIBLE_WITH_BALANCE_SHEET"); }
        }

        public static string DaysToRetainSnapshots
        {
            get { return resourceManager.GetString("DaysToRetainSnapshots"); }
        }

        public static string DaysToSummarise
        {
            get { return resourceManager.GetString("DaysToSummarise"); }
        }

        public static string Deactivate
        {
            get { return resourceManager.GetString("Deactivate"); }
        }

        public static string Debug
        {
            get { return resourceManager.GetString("Debug"); }
        }

        public static string Dec
        {
            // Dec and December are independent keys, and neither text is derived from the other
            // here.
            get { return resourceManager.GetString("Dec"); }
        }

        public static string December
        {
            get { return resourceManager.GetString("December"); }
        }

        public static string DecimalPlaces
        {
            // DecimalPlaces follows December because, after DEC, E < I, and it precedes Decrease
            // because I < R.
            get { return resourceManager.GetString("DecimalPlaces"); }
        }

        public static string Decrease
        {
            get { return resourceManager.GetString("Decrease"); }
        }

        public static string Default
        {
            // The property Default does not clash with the lowercase keyword default. Inside
            // Language, the bare name Default refers to this string.
            get { return resourceManager.GetString("Default"); }
        }

        public static string DefaultEmoji
        {
            get { return resourceManager.GetString("DefaultEmoji"); }
        }

        public static string DefaultLanguage
        {
            get { return resourceManager.GetString("DefaultLanguage"); }
        }

        public static string DefaultMonthToDate
        {
            get { return resourceManager.GetString("DefaultMonthToDate"); }
        }

        public static string DefaultPeriod
        {
            // DefaultPeriod precedes DefaultPeriodChangeToRemoveAccessOverridesRestrictionChanges
            // because a key that is a prefix of another sorts first.
            get { return resourceManager.GetString("DefaultPeriod"); }
        }

        public static string DefaultPeriodChangeToRemoveAccessOverridesRestrictionChanges
        {
            // This is the final entry. A new key that sorts after it, such as one beginning
            // DefaultPeriodD, belongs below it to keep the case-insensitive order.
            get { return resourceManager.GetString("DefaultPeriodChangeToRemoveAccessOverridesRestrictionChanges"); }
        }
    }
}
