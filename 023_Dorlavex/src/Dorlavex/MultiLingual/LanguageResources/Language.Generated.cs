/*
 * Exposes a block of localised interface texts as static read-only string properties. Each
 * property looks up the entry whose key equals its own name through the shared resourceManager
 * field. The getters keep no copy of the text, so every read makes a new GetString call and
 * returns whatever that call yields at that moment. Most getters pass the result straight through.
 * Five first rewrite it with string.Replace, putting brand.Core.Name in place of either the
 * literal product name or a "{{brand}}" token. No getter calls another, and none depends on the
 * order in which the properties are read.
 */
namespace Dorlavex.MultiLingual.LanguageResources
{
    public static partial class Language
    {
        /// <summary>
        /// The key literal is spelled exactly like the property name, and every getter in this
        /// class keeps that pairing. Renaming the property alone leaves it reading the old entry,
        /// and editing the literal alone points it at a different entry. The property, the literal
        /// and the resource entry must therefore change together.
        /// </summary>
        public static string ToGetStartedWithRebatesFirstCreateANewProject
        {
            get
            {
                // The lookup runs on every access rather than once. Code that stores the returned
                // string keeps the text as it was when read. Code that reads the property again
                // gets whatever resourceManager returns at that time, for example after the
                // current UI culture changes, if the manager takes culture into account.
                return resourceManager.GetString("ToGetStartedWithRebatesFirstCreateANewProject");
            }
        }
        
        public static string ToMakeThemExpandable
        {
            get
            {
                return resourceManager.GetString("ToMakeThemExpandable");
            }
        }
        
        /// <summary>
        /// The word comes from the resource entry, not from date formatting or the culture's
        /// calendar data. It therefore shows whatever translation the resource set holds for this
        /// key, even where that differs from the platform's own wording.
        /// </summary>
        public static string Tomorrow
        {
            get
            {
                return resourceManager.GetString("Tomorrow");
            }
        }
        
        public static string Toolbox
        {
            get
            {
                return resourceManager.GetString("Toolbox");
            }
        }
        
        public static string Top
        {
            get
            {
                return resourceManager.GetString("Top");
            }
        }
        
        public static string TopLevelDimension
        {
            get
            {
                return resourceManager.GetString("TopLevelDimension");
            }
        }
        
        /// <summary>
        /// Top and TopRight read two separate keys. GetString receives the full literal and this
        /// getter does no prefix or partial matching, so the entry for "Top" never stands in for
        /// "TopRight" through anything in this code.
        /// </summary>
        public static string TopRight
        {
            get
            {
                return resourceManager.GetString("TopRight");
            }
        }
        
        /// <summary>
        /// The upper-case, underscore-separated keys from here on are distinct from
        /// TopLevelDimension above. The literal keeps its capitals and underscores as written, so
        /// "TOP_LEVEL_DIMENSION_DOES_NOT_EXIST" and "TopLevelDimension" name two different entries.
        /// </summary>
        public static string TOP_LEVEL_DIMENSION_DOES_NOT_EXIST
        {
            get
            {
                return resourceManager.GetString("TOP_LEVEL_DIMENSION_DOES_NOT_EXIST");
            }
        }
        
        /// <summary>
        /// The three texts about the top-level dimension are fetched independently. What one of
        /// them returns has no effect on what the other two return, because no getter here reads
        /// another's result.
        /// </summary>
        public static string TOP_LEVEL_DIMENSION_IS_NOT_A_CHILD_DIMENSION_OF_ACCOUNT
        {
            get
            {
                return resourceManager.GetString("TOP_LEVEL_DIMENSION_IS_NOT_A_CHILD_DIMENSION_OF_ACCOUNT");
            }
        }
        
        public static string TOP_LEVEL_DIMENSION_MUST_ALREADY_EXIST_IN_THE_DESIGN
        {
            get
            {
                return resourceManager.GetString("TOP_LEVEL_DIMENSION_MUST_ALREADY_EXIST_IN_THE_DESIGN");
            }
        }
        
        /// <summary>
        /// Total, TotalAmount, Totals, TotalsAsAverage and TotalSQL each pass their own full key.
        /// Adding or removing one entry changes only the property whose literal matches it.
        /// </summary>
        public static string Total
        {
            get
            {
                return resourceManager.GetString("Total");
            }
        }
        
        public static string TotalAmount
        {
            get
            {
                return resourceManager.GetString("TotalAmount");
            }
        }
        
        public static string Totals
        {
            get
            {
                return resourceManager.GetString("Totals");
            }
        }
        
        public static string TotalsAsAverage
        {
            get
            {
                return resourceManager.GetString("TotalsAsAverage");
            }
        }
        
        /// <summary>
        /// The name mentions SQL, but this getter only returns display text from the resources. It
        /// builds and runs no query.
        /// </summary>
        public static string TotalSQL
        {
            get
            {
                return resourceManager.GetString("TotalSQL");
            }
        }
        
        public static string TotalTime
        {
            get
            {
                return resourceManager.GetString("TotalTime");
            }
        }
        
        /// <summary>
        /// The leading and trailing underscores are part of the key, so the resource entry must
        /// carry them too. The getter checks no percentages; it only returns the stored message.
        /// </summary>
        public static string Total_MustBe100Percent_
        {
            get
            {
                return resourceManager.GetString("Total_MustBe100Percent_");
            }
        }
        
        /// <summary>
        /// Nothing is compared here. Despite the name, the getter never looks at a "to" or "from"
        /// value and returns the same message text on every read for the current resources.
        /// </summary>
        public static string TO_IS_LOWER_THAN_FROM
        {
            get
            {
                return resourceManager.GetString("TO_IS_LOWER_THAN_FROM");
            }
        }
        
        /// <summary>
        /// The mixed casing of "To_lower" is part of the key. The getter applies no case conversion
        /// of its own, so the returned text keeps exactly the casing of the stored entry.
        /// </summary>
        public static string To_lower
        {
            get
            {
                return resourceManager.GetString("To_lower");
            }
        }
        
        public static string TrackingCurrentRun
        {
            get
            {
                return resourceManager.GetString("TrackingCurrentRun");
            }
        }
        
        public static string TrafficLights
        {
            get
            {
                return resourceManager.GetString("TrafficLights");
            }
        }
        
        /// <summary>
        /// The Transaction properties that follow are independent lookups with no shared state.
        /// Reading TransactionStartDate, for instance, neither reads nor stores TransactionEndDate.
        /// </summary>
        public static string Transaction
        {
            get
            {
                return resourceManager.GetString("Transaction");
            }
        }
        
        public static string TransactionAmount
        {
            get
            {
                return resourceManager.GetString("TransactionAmount");
            }
        }
        
        public static string TransactionCount
        {
            get
            {
                return resourceManager.GetString("TransactionCount");
            }
        }
        
        public static string TransactionDate
        {
            get
            {
                return resourceManager.GetString("TransactionDate");
            }
        }
        
        /// <summary>
        /// EndDate and EndMonth are separate entries, as are StartDate and StartMonth further down.
        /// A date label and a month label can therefore be worded differently per language, and
        /// nothing here chooses between them.
        /// </summary>
        public static string TransactionEndDate
        {
            get
            {
                return resourceManager.GetString("TransactionEndDate");
            }
        }
        
        public static string TransactionEndMonth
        {
            get
            {
                return resourceManager.GetString("TransactionEndMonth");
            }
        }
        
        public static string TransactionProperties
        {
            get
            {
                return resourceManager.GetString("TransactionProperties");
            }
        }
        
        public static string TransactionQuantity
        {
            get
            {
                return resourceManager.GetString("TransactionQuantity");
            }
        }
        
        public static string TransactionRange
        {
            get
            {
                return resourceManager.GetString("TransactionRange");
            }
        }
        
        public static string Transactions
        {
            get
            {
                return resourceManager.GetString("Transactions");
            }
        }
        
        public static string TransactionsDeleted
        {
            get
            {
                return resourceManager.GetString("TransactionsDeleted");
            }
        }
        
        public static string TransactionsPeriod
        {
            get
            {
                return resourceManager.GetString("TransactionsPeriod");
            }
        }
        
        public static string TransactionStartDate
        {
            get
            {
                return resourceManager.GetString("TransactionStartDate");
            }
        }
        
        /// <summary>
        /// One key covers both ends here. The getter returns a single stored string and does not
        /// join the start and end labels read by the neighbouring properties.
        /// </summary>
        public static string TransactionStartEnd
        {
            get
            {
                return resourceManager.GetString("TransactionStartEnd");
            }
        }
        
        public static string TransactionStartMonth
        {
            get
            {
                return resourceManager.GetString("TransactionStartMonth");
            }
        }
        
        public static string Transform
        {
            get
            {
                return resourceManager.GetString("Transform");
            }
        }
        
        public static string TransformedColumns
        {
            get
            {
                return resourceManager.GetString("TransformedColumns");
            }
        }
        
        /// <summary>
        /// The trailing underscore makes "TransformedColumn_" a different key from
        /// "TransformedColumns". Neither getter adds or strips characters, so each returns its own
        /// entry exactly as stored.
        /// </summary>
        public static string TransformedColumn_
        {
            get
            {
                return resourceManager.GetString("TransformedColumn_");
            }
        }
        
        /// <summary>
        /// The New and Old variants are separate entries read by separate getters. Nothing here
        /// tracks which one applies, so the property the caller reads decides the text shown.
        /// </summary>
        public static string TransitioningToNewHome
        {
            get
            {
                return resourceManager.GetString("TransitioningToNewHome");
            }
        }
        
        public static string TransitioningToNewNavigation
        {
            get
            {
                return resourceManager.GetString("TransitioningToNewNavigation");
            }
        }
        
        public static string TransitioningToOldHome
        {
            get
            {
                return resourceManager.GetString("TransitioningToOldHome");
            }
        }
        
        public static string TranslationReserve
        {
            get
            {
                return resourceManager.GetString("TranslationReserve");
            }
        }
        
        /// <summary>
        /// Trend, Trendline and TrendWidgetSeriesToInclude share a prefix but are resolved one by
        /// one. If the "Trendline" entry is missing, nothing in this code fills in the "Trend" text
        /// instead.
        /// </summary>
        public static string Trend
        {
            get
            {
                return resourceManager.GetString("Trend");
            }
        }
        
        public static string Trendline
        {
            get
            {
                return resourceManager.GetString("Trendline");
            }
        }
        
        public static string TrendWidgetSeriesToInclude
        {
            get
            {
                return resourceManager.GetString("TrendWidgetSeriesToInclude");
            }
        }
        
        public static string TrialBalance
        {
            get
            {
                return resourceManager.GetString("TrialBalance");
            }
        }
        
        public static string TrialBalanceNoFinancialYearBandWarning
        {
            get
            {
                return resourceManager.GetString("TrialBalanceNoFinancialYearBandWarning");
            }
        }
        
        public static string TriggeredBy
        {
            get
            {
                return resourceManager.GetString("TriggeredBy");
            }
        }
        
        public static string TriggerOnCompletion
        {
            get
            {
                return resourceManager.GetString("TriggerOnCompletion");
            }
        }
        
        /// <summary>
        /// The property yields the resource text stored under "True", not a boolean and not
        /// bool.TrueString. Under a culture whose entry reads, say, "Vrai", comparing the result
        /// with "True" fails and bool.Parse on it throws FormatException.
        /// </summary>
        public static string True
        {
            get
            {
                return resourceManager.GetString("True");
            }
        }
        
        /// <summary>
        /// This is one entry holding a single string. The getter does not combine the True text
        /// with a separate False text; it reads only the key "True_False".
        /// </summary>
        public static string True_False
        {
            get
            {
                return resourceManager.GetString("True_False");
            }
        }
        
        public static string TryAgain
        {
            get
            {
                return resourceManager.GetString("TryAgain");
            }
        }
        
        public static string TryOurNewStyleExcelExport
        {
            get
            {
                return resourceManager.GetString("TryOurNewStyleExcelExport");
            }
        }
        
        /// <summary>
        /// The underscore stays in the key. The getter fills nothing into the returned text, so it
        /// reaches the caller exactly as stored.
        /// </summary>
        public static string TrySigningInWith_OrContactYourAdmin
        {
            get
            {
                return resourceManager.GetString("TrySigningInWith_OrContactYourAdmin");
            }
        }
        
        public static string Tuesday
        {
            get
            {
                return resourceManager.GetString("Tuesday");
            }
        }
        
        public static string TurningPublicLinkOffOnWillBreak
        {
            get
            {
                return resourceManager.GetString("TurningPublicLinkOffOnWillBreak");
            }
        }
        
        /// <summary>
        /// Although the property is called Type, C# looks up names in type positions among types
        /// only. System.Type therefore stays usable as a type inside this class, and callers reach
        /// this text as Language.Type.
        /// </summary>
        public static string Type
        {
            get
            {
                return resourceManager.GetString("Type");
            }
        }
        
        public static string TypeAhead
        {
            get
            {
                return resourceManager.GetString("TypeAhead");
            }
        }
        
        public static string TypeANewComment
        {
            get
            {
                return resourceManager.GetString("TypeANewComment");
            }
        }
        
        public static string TypeForPlaceHolders
        {
            get
            {
                return resourceManager.GetString("TypeForPlaceHolders");
            }
        }
        
        public static string TypeToAddANew_
        {
            get
            {
                return resourceManager.GetString("TypeToAddANew_");
            }
        }
        
        /// <summary>
        /// This key has two underscores, one after Groups and one at the end. The resource entry's
        /// name must contain both in the same places for the lookup to find it.
        /// </summary>
        public static string UnableToAddGroups_ToRule_
        {
            get
            {
                return resourceManager.GetString("UnableToAddGroups_ToRule_");
            }
        }
        
        public static string UnableToDelete
        {
            get
            {
                return resourceManager.GetString("UnableToDelete");
            }
        }
        
        public static string UnableToDeleteBracket
        {
            get
            {
                return resourceManager.GetString("UnableToDeleteBracket");
            }
        }
        
        public static string UnableToDeleteOneOrMoreCalendars
        {
            get
            {
                return resourceManager.GetString("UnableToDeleteOneOrMoreCalendars");
            }
        }
        
        public static string UnableToFetchGroupsForProject_
        {
            get
            {
                return resourceManager.GetString("UnableToFetchGroupsForProject_");
            }
        }
        
        public static string UnableToFetchSelectedGroupsForRule_
        {
            get
            {
                return resourceManager.GetString("UnableToFetchSelectedGroupsForRule_");
            }
        }
        
        /// <summary>
        /// Long keys are passed whole to GetString, with no shortening or hashing in the getter.
        /// The resource entry must use this full name.
        /// </summary>
        public static string UnableToLoadProjectEitherTheDatabaseIsUnavailableOrTheUserDoesNotHaveAccess
        {
            get
            {
                return resourceManager.GetString("UnableToLoadProjectEitherTheDatabaseIsUnavailableOrTheUserDoesNotHaveAccess");
            }
        }
        
        public static string UnableToMapQueryInThisMode
        {
            get
            {
                return resourceManager.GetString("UnableToMapQueryInThisMode");
            }
        }
        
        public static string UnableToParseDatabaseDesign
        {
            get
            {
                return resourceManager.GetString("UnableToParseDatabaseDesign");
            }
        }
        
        public static string UnableToSaveSubscription
        {
            get
            {
                return resourceManager.GetString("UnableToSaveSubscription");
            }
        }
        
        public static string UnableToSave_AsItAlreadyExists
        {
            get
            {
                return resourceManager.GetString("UnableToSave_AsItAlreadyExists");
            }
        }
        
        /// <summary>
        /// UnableToSave_AsItAlreadyExists and UnableToSave_AsItExistsAsAn_ share a prefix but are
        /// looked up by their full literals. The property a caller reads decides the message;
        /// nothing here picks between them.
        /// </summary>
        public static string UnableToSave_AsItExistsAsAn_
        {
            get
            {
                return resourceManager.GetString("UnableToSave_AsItExistsAsAn_");
            }
        }
        
        public static string UnableToTestSubscription
        {
            get
            {
                return resourceManager.GetString("UnableToTestSubscription");
            }
        }
        
        public static string UnableToUnsubscribeFrom
        {
            get
            {
                return resourceManager.GetString("UnableToUnsubscribeFrom");
            }
        }
        
        public static string UnableToUpdateDefaultPeriod
        {
            get
            {
                return resourceManager.GetString("UnableToUpdateDefaultPeriod");
            }
        }
        
        public static string UnableToUpload
        {
            get
            {
                return resourceManager.GetString("UnableToUpload");
            }
        }
        
        public static string Unappend
        {
            get
            {
                return resourceManager.GetString("Unappend");
            }
        }
        
        /// <summary>
        /// The getter checks no permission and inspects no query. This code adds no side effect of
        /// its own beyond the GetString call.
        /// </summary>
        public static string UnauthorisedQueryModification
        {
            get
            {
                return resourceManager.GetString("UnauthorisedQueryModification");
            }
        }
        
        public static string Unavailable
        {
            get
            {
                return resourceManager.GetString("Unavailable");
            }
        }
        
        public static string UnavailableForCurrentStream
        {
            get
            {
                return resourceManager.GetString("UnavailableForCurrentStream");
            }
        }
        
        public static string Unbookmark
        {
            get
            {
                return resourceManager.GetString("Unbookmark");
            }
        }
        
        public static string Uncategorised
        {
            get
            {
                return resourceManager.GetString("Uncategorised");
            }
        }
        
        public static string Undefined
        {
            get
            {
                return resourceManager.GetString("Undefined");
            }
        }
        
        public static string Undo
        {
            get
            {
                return resourceManager.GetString("Undo");
            }
        }
        
        public static string UNEXPECTED_REVENUE_ROW
        {
            get
            {
                return resourceManager.GetString("UNEXPECTED_REVENUE_ROW");
            }
        }
        
        public static string UniqueIdentifier
        {
            get
            {
                return resourceManager.GetString("UniqueIdentifier");
            }
        }
        
        public static string Unknown
        {
            get
            {
                return resourceManager.GetString("Unknown");
            }
        }
        
        /// <summary>
        /// Unknown and the more specific Unknown properties around it are separate entries. If a
        /// specific entry is missing, these getters do not fall back to the general Unknown text.
        /// </summary>
        public static string UnknownActivityType
        {
            get
            {
                return resourceManager.GetString("UnknownActivityType");
            }
        }
        
        public static string UnknownBracketPeriodType
        {
            get
            {
                return resourceManager.GetString("UnknownBracketPeriodType");
            }
        }
        
        public static string UnknownErrorOccurred
        {
            get
            {
                return resourceManager.GetString("UnknownErrorOccurred");
            }
        }
        
        public static string UnknownIdentifier
        {
            get
            {
                return resourceManager.GetString("UnknownIdentifier");
            }
        }
        
        public static string UnknownLogType
        {
            get
            {
                return resourceManager.GetString("UnknownLogType");
            }
        }
        
        public static string UnknownMapChartType
        {
            get
            {
                return resourceManager.GetString("UnknownMapChartType");
            }
        }
        
        public static string UnknownWidgetType
        {
            get
            {
                return resourceManager.GetString("UnknownWidgetType");
            }
        }
        
        public static string UnlockAccount
        {
            get
            {
                return resourceManager.GetString("UnlockAccount");
            }
        }
        
        public static string UnlockAccountWithoutResttingPassword
        {
            get
            {
                return resourceManager.GetString("UnlockAccountWithoutResttingPassword");
            }
        }
        
        public static string Unmapped
        {
            get
            {
                return resourceManager.GetString("Unmapped");
            }
        }
        
        public static string UnmappedDimensions_
        {
            get
            {
                return resourceManager.GetString("UnmappedDimensions_");
            }
        }
        
        public static string Unposted
        {
            get
            {
                return resourceManager.GetString("Unposted");
            }
        }
        
        public static string UnpostedTransactionDetails
        {
            get
            {
                return resourceManager.GetString("UnpostedTransactionDetails");
            }
        }
        
        public static string UnpostedTransactions
        {
            get
            {
                return resourceManager.GetString("UnpostedTransactions");
            }
        }
        
        public static string UnpostedTransactionsDeleted
        {
            get
            {
                return resourceManager.GetString("UnpostedTransactionsDeleted");
            }
        }
        
        public static string UnsavedChangesTo_Groupings
        {
            get
            {
                return resourceManager.GetString("UnsavedChangesTo_Groupings");
            }
        }
        
        public static string UnsavedRestrictionChangesWarning
        {
            get
            {
                return resourceManager.GetString("UnsavedRestrictionChangesWarning");
            }
        }
        
        public static string UnsetAsHomeDashboard
        {
            get
            {
                return resourceManager.GetString("UnsetAsHomeDashboard");
            }
        }
        
        /// <summary>
        /// UnsetAsHomeDashboard and UnsetHomeDashboard are near-identical keys that read separate
        /// entries. Changing the translation of one leaves the other as it was.
        /// </summary>
        public static string UnsetHomeDashboard
        {
            get
            {
                return resourceManager.GetString("UnsetHomeDashboard");
            }
        }
        
        /// <summary>
        /// Unsubscribe, Unsubscribed, UnsubscribedFrom and UnsubscribeFailed only supply texts.
        /// These getters read and change no subscription state.
        /// </summary>
        public static string Unsubscribe
        {
            get
            {
                return resourceManager.GetString("Unsubscribe");
            }
        }
        
        public static string Unsubscribed
        {
            get
            {
                return resourceManager.GetString("Unsubscribed");
            }
        }
        
        public static string UnsubscribedFrom
        {
            get
            {
                return resourceManager.GetString("UnsubscribedFrom");
            }
        }
        
        public static string UnsubscribeFailed
        {
            get
            {
                return resourceManager.GetString("UnsubscribeFailed");
            }
        }
        
        public static string UnsupportedCustomColumnType
        {
            get
            {
                return resourceManager.GetString("UnsupportedCustomColumnType");
            }
        }
        
        public static string UnsupportedFileType
        {
            get
            {
                return resourceManager.GetString("UnsupportedFileType");
            }
        }
        
        /// <summary>
        /// No list of file types is built or appended by this getter. It returns the stored text
        /// for this key alone.
        /// </summary>
        public static string UnsupportedFileTypeSupportedFileTypesAre
        {
            get
            {
                return resourceManager.GetString("UnsupportedFileTypeSupportedFileTypesAre");
            }
        }
        
        public static string UnsupportedStatementType
        {
            get
            {
                return resourceManager.GetString("UnsupportedStatementType");
            }
        }
        
        public static string Until
        {
            get
            {
                return resourceManager.GetString("Until");
            }
        }
        
        public static string Up
        {
            get
            {
                return resourceManager.GetString("Up");
            }
        }
        
        public static string Update
        {
            get
            {
                return resourceManager.GetString("Update");
            }
        }
        
        /// <summary>
        /// The cancellation-requested and cancelled texts are two entries. Reading either one
        /// requests or cancels nothing.
        /// </summary>
        public static string UpdateCancellationRequested
        {
            get
            {
                return resourceManager.GetString("UpdateCancellationRequested");
            }
        }
        
        public static string UpdateCancelled
        {
            get
            {
                return resourceManager.GetString("UpdateCancelled");
            }
        }
        
        public static string UpdateColumnMapping
        {
            get
            {
                return resourceManager.GetString("UpdateColumnMapping");
            }
        }
        
        public static string UpdateColumnMappingFor
        {
            get
            {
                return resourceManager.GetString("UpdateColumnMappingFor");
            }
        }
        
        public static string UpdateNotificationPreferences
        {
            get
            {
                return resourceManager.GetString("UpdateNotificationPreferences");
            }
        }
        
        /// <summary>
        /// The match is a plain substring, so "Dorlavex" inside a longer word is swapped as well. A
        /// translation containing "DorlavexCloud" comes back as "ZephyrCloud" when brand.Core.Name
        /// is "Zephyr". The key itself keeps "Dorlavex", because only the looked-up text passes
        /// through Replace.
        /// </summary>
        public static string UpdateDorlavexDatabases
        {
            get
            {
                // Replace is ordinal and case-sensitive and replaces every occurrence. For
                // example, "Update Dorlavex databases" becomes "Update Acme databases" when
                // brand.Core.Name is "Acme". A translation that writes the name in a different
                // case or form keeps the original wording.
                return resourceManager.GetString("UpdateDorlavexDatabases").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        public static string UpdateQuery
        {
            get
            {
                return resourceManager.GetString("UpdateQuery");
            }
        }
        
        public static string UpdateQueued
        {
            get
            {
                return resourceManager.GetString("UpdateQueued");
            }
        }
        
        public static string UpdateUserAccountWithDetailsFromIdentityProviderOnUserSignIn
        {
            get
            {
                return resourceManager.GetString("UpdateUserAccountWithDetailsFromIdentityProviderOnUserSignIn");
            }
        }
        
        /// <summary>
        /// The getter reports nothing about a real update. It returns the stored message whether or
        /// not an update is running.
        /// </summary>
        public static string UPDATE_ALREADY_IN_PROGRESS
        {
            get
            {
                return resourceManager.GetString("UPDATE_ALREADY_IN_PROGRESS");
            }
        }
        
        public static string UpdatingOwnerWillBreakExternalLinks
        {
            get
            {
                return resourceManager.GetString("UpdatingOwnerWillBreakExternalLinks");
            }
        }
        
        public static string Upgrade
        {
            get
            {
                return resourceManager.GetString("Upgrade");
            }
        }
        
        public static string UpgradeIsOnlyPossibleOnLinkedSolutions
        {
            get
            {
                return resourceManager.GetString("UpgradeIsOnlyPossibleOnLinkedSolutions");
            }
        }
        
        public static string Upload
        {
            get
            {
                return resourceManager.GetString("Upload");
            }
        }
        
        public static string UploadAsANewFileWithThisName
        {
            get
            {
                return resourceManager.GetString("UploadAsANewFileWithThisName");
            }
        }
        
        public static string UploadedDataStorage
        {
            get
            {
                return resourceManager.GetString("UploadedDataStorage");
            }
        }
        
        public static string UploadExchangeRates
        {
            get
            {
                return resourceManager.GetString("UploadExchangeRates");
            }
        }
        
        public static string UploadFailed
        {
            get
            {
                return resourceManager.GetString("UploadFailed");
            }
        }
        
        public static string UploadFiles
        {
            get
            {
                return resourceManager.GetString("UploadFiles");
            }
        }
        
        /// <summary>
        /// This is a separate entry from UploadFiles. The getter applies no ToLower or other casing
        /// change, so the "_LC" form returns exactly what its own entry stores.
        /// </summary>
        public static string UploadFiles_LC
        {
            get
            {
                return resourceManager.GetString("UploadFiles_LC");
            }
        }
        
        public static string Uploading
        {
            get
            {
                return resourceManager.GetString("Uploading");
            }
        }
        
        public static string UploadInitialValues
        {
            get
            {
                return resourceManager.GetString("UploadInitialValues");
            }
        }
        
        /// <summary>
        /// The X is just part of the key. This getter substitutes nothing into its text, unlike the
        /// five brand-aware getters in this class.
        /// </summary>
        public static string UploadOfXFailed
        {
            get
            {
                return resourceManager.GetString("UploadOfXFailed");
            }
        }
        
        public static string UploadStatus
        {
            get
            {
                return resourceManager.GetString("UploadStatus");
            }
        }
        
        public static string UploadSteps
        {
            get
            {
                return resourceManager.GetString("UploadSteps");
            }
        }
        
        public static string UploadThisFile
        {
            get
            {
                return resourceManager.GetString("UploadThisFile");
            }
        }
        
        public static string UploadToThisSource
        {
            get
            {
                return resourceManager.GetString("UploadToThisSource");
            }
        }
        
        public static string UpTo
        {
            get
            {
                return resourceManager.GetString("UpTo");
            }
        }
        
        /// <summary>
        /// The 100 MB figure exists only in the key and the stored text. This getter enforces no
        /// size limit and reads no file.
        /// </summary>
        public static string UpTo100MB
        {
            get
            {
                return resourceManager.GetString("UpTo100MB");
            }
        }
        
        public static string UpToAndIncluding
        {
            get
            {
                return resourceManager.GetString("UpToAndIncluding");
            }
        }
        
        /// <summary>
        /// The colon variant is its own entry rather than UpToAndIncluding with ":" appended.
        /// Punctuation and spacing before the colon can therefore differ per language without any
        /// code change.
        /// </summary>
        public static string UpToAndIncludingColon
        {
            get
            {
                return resourceManager.GetString("UpToAndIncludingColon");
            }
        }
        
        public static string Upward
        {
            get
            {
                return resourceManager.GetString("Upward");
            }
        }
        
        public static string Upwards
        {
            get
            {
                return resourceManager.GetString("Upwards");
            }
        }
        
        public static string URL
        {
            get
            {
                return resourceManager.GetString("URL");
            }
        }
        
        public static string URLHasNotBeenSet
        {
            get
            {
                return resourceManager.GetString("URLHasNotBeenSet");
            }
        }
        
        public static string URLIsInvalid
        {
            get
            {
                return resourceManager.GetString("URLIsInvalid");
            }
        }
        
        /// <summary>
        /// No URL is examined here. The getter returns the message text only, whatever value the
        /// caller is dealing with.
        /// </summary>
        public static string URLMustBeginWithHTTP
        {
            get
            {
                return resourceManager.GetString("URLMustBeginWithHTTP");
            }
        }
        
        public static string URLParameters
        {
            get
            {
                return resourceManager.GetString("URLParameters");
            }
        }
        
        public static string Usage
        {
            get
            {
                return resourceManager.GetString("Usage");
            }
        }
        
        public static string UsageByDatabase
        {
            get
            {
                return resourceManager.GetString("UsageByDatabase");
            }
        }
        
        public static string UsageChart
        {
            get
            {
                return resourceManager.GetString("UsageChart");
            }
        }
        
        public static string UseABSwapMethod
        {
            get
            {
                return resourceManager.GetString("UseABSwapMethod");
            }
        }
        
        public static string UseAsATemplateForAutomaticallyCreatingUserAccounts
        {
            get
            {
                return resourceManager.GetString("UseAsATemplateForAutomaticallyCreatingUserAccounts");
            }
        }
        
        public static string UseAsterixForWildcards
        {
            get
            {
                return resourceManager.GetString("UseAsterixForWildcards");
            }
        }
        
        public static string UseCumulative
        {
            get
            {
                return resourceManager.GetString("UseCumulative");
            }
        }
        
        public static string UseCustomMeasures
        {
            get
            {
                return resourceManager.GetString("UseCustomMeasures");
            }
        }
        
        public static string UseExistingSource
        {
            get
            {
                return resourceManager.GetString("UseExistingSource");
            }
        }
        
        public static string User
        {
            get
            {
                return resourceManager.GetString("User");
            }
        }
        
        public static string UserAccountCreation
        {
            get
            {
                return resourceManager.GetString("UserAccountCreation");
            }
        }
        
        /// <summary>
        /// The "{{brand}}" token is replaced with brand.Core.Name on every read. For example,
        /// stored text "Your {{brand}} account is locked" comes back as "Your Zephyr account is
        /// locked" when Name is "Zephyr". Replace makes one pass and does not rescan its output, so
        /// a Name that itself contains "{{brand}}" is inserted as it is.
        /// </summary>
        public static string UserAccountLockedDetail
        {
            get
            {
                // If GetString yields null for this key, calling Replace on it throws
                // NullReferenceException. The plain getters would simply return null in the same
                // case, so a missing entry behaves differently here.
                return resourceManager.GetString("UserAccountLockedDetail").Replace("{{brand}}", brand.Core.Name);
            }
        }
        
        /// <summary>
        /// This uses the same token and the same substitution as the detail text above; only the
        /// key differs. Both entries must spell the token with two braces on each side for the name
        /// to appear.
        /// </summary>
        public static string UserAccountLockedLDAPDetail
        {
            get
            {
                // When brand.Core.Name is null, String.Replace removes each "{{brand}}" occurrence
                // instead of throwing. The text then reads with the name left out.
                return resourceManager.GetString("UserAccountLockedLDAPDetail").Replace("{{brand}}", brand.Core.Name);
            }
        }
        
        /// <summary>
        /// The title follows the same rule as the two detail texts. Because three getters share the
        /// token, changing the token string means editing all three literals and every translation
        /// of their entries.
        /// </summary>
        public static string UserAccountLockedTitle
        {
            get
            {
                return resourceManager.GetString("UserAccountLockedTitle").Replace("{{brand}}", brand.Core.Name);
            }
        }
        
        /// <summary>
        /// The brand name is read again on each access, so a change to brand.Core.Name at run time
        /// shows in the next text this getter returns. A caller that kept an earlier result keeps
        /// the old name.
        /// </summary>
        public static string UserAccountLoginDelayAfterXMoreAttemptsWarning
        {
            get
            {
                // Unlike the three locked-account texts above, this one substitutes the literal
                // product name "Dorlavex", not a "{{brand}}" token. Changing the resource to use
                // the token, or the code to look for it, requires changing both together.
                // Otherwise the configured brand name is never inserted.
                return resourceManager.GetString("UserAccountLoginDelayAfterXMoreAttemptsWarning").Replace("Dorlavex", brand.Core.Name);
            }
        }
        
        public static string UserCannotChangeTheirOwnLicence
        {
            get
            {
                return resourceManager.GetString("UserCannotChangeTheirOwnLicence");
            }
        }
        
        public static string UserCountExceedsLicence
        {
            get
            {
                return resourceManager.GetString("UserCountExceedsLicence");
            }
        }
        
        public static string UserDate
        {
            get
            {
                return resourceManager.GetString("UserDate");
            }
        }
        
        public static string UserDefinedPeriod
        {
            get
            {
                return resourceManager.GetString("UserDefinedPeriod");
            }
        }
        
        public static string UserDetails
        {
            get
            {
                return resourceManager.GetString("UserDetails");
            }
        }
        
        public static string UserDetailsSync
        {
            get
            {
                return resourceManager.GetString("UserDetailsSync");
            }
        }
        
        public static string UserDoesNotExist
        {
            get
            {
                return resourceManager.GetString("UserDoesNotExist");
            }
        }
        
        public static string UserDoesNotHaveAccessToDatabase
        {
            get
            {
                return resourceManager.GetString("UserDoesNotHaveAccessToDatabase");
            }
        }
        
        public static string UserDoesNotHaveADefinedPeriodForThisDatabase
        {
            get
            {
                return resourceManager.GetString("UserDoesNotHaveADefinedPeriodForThisDatabase");
            }
        }
        
        public static string UserDoesNotHaveProfile
        {
            get
            {
                return resourceManager.GetString("UserDoesNotHaveProfile");
            }
        }
        
        public static string UserHasNoActivityInPeriod
        {
            get
            {
                return resourceManager.GetString("UserHasNoActivityInPeriod");
            }
        }
        
        public static string UserLicenceCannotBeChangedToPartner
        {
            get
            {
                return resourceManager.GetString("UserLicenceCannotBeChangedToPartner");
            }
        }
        
        /// <summary>
        /// Username and User_Name further down are distinct keys with their own entries. The two
        /// can carry different wording, and neither getter reads the other.
        /// </summary>
        public static string Username
        {
            get
            {
                return resourceManager.GetString("Username");
            }
        }
        
        public static string UsernameCannotBeBlank
        {
            get
            {
                return resourceManager.GetString("UsernameCannotBeBlank");
            }
        }
        
        /// <summary>
        /// No maximum length is read or inserted here. The getter returns the stored text
        /// untouched, so the result holds no value computed in this class.
        /// </summary>
        public static string UsernameCantBeLongerThanMaxLength_
        {
            get
            {
                return resourceManager.GetString("UsernameCantBeLongerThanMaxLength_");
            }
        }
        
        public static string UsernameMustBeUnique
        {
            get
            {
                return resourceManager.GetString("UsernameMustBeUnique");
            }
        }
        
        public static string UserOrDatabaseDoesNotExistOrUserDoesNotHaveAccessToDatabase
        {
            get
            {
                return resourceManager.GetString("UserOrDatabaseDoesNotExistOrUserDoesNotHaveAccessToDatabase");
            }
        }
        
        public static string UserProfileCopiedFromSuccessfully
        {
            get
            {
                return resourceManager.GetString("UserProfileCopiedFromSuccessfully");
            }
        }
        
        public static string UserRestrictionDetails
        {
            get
            {
                return resourceManager.GetString("UserRestrictionDetails");
            }
        }
        
        public static string Users
        {
            get
            {
                return resourceManager.GetString("Users");
            }
        }
        
        public static string UserSetting
        {
            get
            {
                return resourceManager.GetString("UserSetting");
            }
        }
        
        public static string UsersExcludedFromBulkHomeUpdate
        {
            get
            {
                return resourceManager.GetString("UsersExcludedFromBulkHomeUpdate");
            }
        }
        
        /// <summary>
        /// The group, team and territory variants are three lookups with no shared logic. Adding
        /// another variant means adding a property and an entry whose names match each other.
        /// </summary>
        public static string UsersInSameGroup
        {
            get
            {
                return resourceManager.GetString("UsersInSameGroup");
            }
        }
        
        public static string UsersInSameTeam
        {
            get
            {
                return resourceManager.GetString("UsersInSameTeam");
            }
        }
        
        public static string UsersInSameTerritory
        {
            get
            {
                return resourceManager.GetString("UsersInSameTerritory");
            }
        }
        
        public static string UserSpecific
        {
            get
            {
                return resourceManager.GetString("UserSpecific");
            }
        }
        
        /// <summary>
        /// Here the lower-case form is its own entry with no underscore before LC, unlike
        /// UploadFiles_LC. Each suffix must match its resource entry exactly.
        /// </summary>
        public static string UserSpecificLC
        {
            get
            {
                return resourceManager.GetString("UserSpecificLC");
            }
        }
        
        public static string UserSpecificRestrictionsWillBeRemovedForSelectedUsers_DefaultDatabaseRestrictionWillApply
        {
            get
            {
                return resourceManager.GetString("UserSpecificRestrictionsWillBeRemovedForSelectedUsers_DefaultDatabaseRestrictionWillApply");
            }
        }
        
        public static string UserSpecific_Pending_
        {
            get
            {
                return resourceManager.GetString("UserSpecific_Pending_");
            }
        }
        
        public static string UsersSuccessfullyImported
        {
            get
            {
                return resourceManager.GetString("UsersSuccessfullyImported");
            }
        }
        
        /// <summary>
        /// The saved, updated, imported and cloned confirmations each have their own entry, so each
        /// outcome is translated separately. These getters count no users and inspect no result.
        /// </summary>
        public static string UsersSuccessfullySaved
        {
            get
            {
                return resourceManager.GetString("UsersSuccessfullySaved");
            }
        }
        
        public static string UsersSuccessfullyUpdated
        {
            get
            {
                return resourceManager.GetString("UsersSuccessfullyUpdated");
            }
        }
        
        public static string UserSuccessfullyCloned
        {
            get
            {
                return resourceManager.GetString("UserSuccessfullyCloned");
            }
        }
        
        public static string UserSuccessfullyUpdated
        {
            get
            {
                return resourceManager.GetString("UserSuccessfullyUpdated");
            }
        }
        
        public static string UsersWithoutAccess
        {
            get
            {
                return resourceManager.GetString("UsersWithoutAccess");
            }
        }
        
        public static string Users_DatabaseAccess
        {
            get
            {
                return resourceManager.GetString("Users_DatabaseAccess");
            }
        }
        
        public static string Users_Profiles
        {
            get
            {
                return resourceManager.GetString("Users_Profiles");
            }
        }
        
        public static string UserUpload
        {
            get
            {
                return resourceManager.GetString("UserUpload");
            }
        }
        
        public static string USER_DOES_NOT_HAVE_CORRECT_LICENCE_TYPE
        {
            get
            {
                return resourceManager.GetString("USER_DOES_NOT_HAVE_CORRECT_LICENCE_TYPE");
            }
        }
        
        public static string User_Name
        {
            get
            {
                return resourceManager.GetString("User_Name");
            }
        }
        
        public static string UseTheFormBelowToHaveAPasswordEmailSentToYou
        {
            get
            {
                return resourceManager.GetString("UseTheFormBelowToHaveAPasswordEmailSentToYou");
            }
        }
        
        public static string UseTheFormBelowToSetANewPassword
        {
            get
            {
                return resourceManager.GetString("UseTheFormBelowToSetANewPassword");
            }
        }
        
        public static string UseTotal
        {
            get
            {
                return resourceManager.GetString("UseTotal");
            }
        }
        
        public static string UsingTemplate_
        {
            get
            {
                return resourceManager.GetString("UsingTemplate_");
            }
        }
        
        public static string ValidationDate
        {
            get
            {
                return resourceManager.GetString("ValidationDate");
            }
        }
        
        public static string ValidationError
        {
            get
            {
                return resourceManager.GetString("ValidationError");
            }
        }
        
        public static string ValidationPeriod
        {
            get
            {
                return resourceManager.GetString("ValidationPeriod");
            }
        }
        
        /// <summary>
        /// The parentheses variant is a separate entry, so the brackets live in the translated text
        /// itself. This code never wraps ValidationPeriod in brackets.
        /// </summary>
        public static string ValidationPeriodParentheses
        {
            get
            {
                return resourceManager.GetString("ValidationPeriodParentheses");
            }
        }
        
        /// <summary>
        /// Neither this getter nor the next one compares any period or range. Each returns the text
        /// stored under its own key.
        /// </summary>
        public static string ValidationPeriod_DoesNotOverlapWithCalculationRange
        {
            get
            {
                return resourceManager.GetString("ValidationPeriod_DoesNotOverlapWithCalculationRange");
            }
        }
        
        public static string ValidationPeriod_OnlyFallsPartiallyWithinTheCalculationRange
        {
            get
            {
                return resourceManager.GetString("ValidationPeriod_OnlyFallsPartiallyWithinTheCalculationRange");
            }
        }
        
        public static string ValidFrom
        {
            get
            {
                return resourceManager.GetString("ValidFrom");
            }
        }
        
        public static string ValidFromAndGroupsCannotBeChangedRuleHasPostedTransactions
        {
            get
            {
                return resourceManager.GetString("ValidFromAndGroupsCannotBeChangedRuleHasPostedTransactions");
            }
        }
        
        /// <summary>
        /// Singular and plural wordings are kept as two entries, Rule and Rules. The caller picks
        /// one by choosing a property, since no count is passed in and no plural form is worked out
        /// here.
        /// </summary>
        public static string ValidFromAndGroupsCannotBeChangedRulesHavePostedTransactions
        {
            get
            {
                return resourceManager.GetString("ValidFromAndGroupsCannotBeChangedRulesHavePostedTransactions");
            }
        }
        
        public static string ValidFromCannotBeAfterValidTo
        {
            get
            {
                return resourceManager.GetString("ValidFromCannotBeAfterValidTo");
            }
        }
        
        public static string ValidFromColon
        {
            get
            {
                return resourceManager.GetString("ValidFromColon");
            }
        }
        
        public static string ValidTo
        {
            get
            {
                return resourceManager.GetString("ValidTo");
            }
        }
        
        public static string ValidToColon
        {
            get
            {
                return resourceManager.GetString("ValidToColon");
            }
        }
        
        public static string Value
        {
            get
            {
                return resourceManager.GetString("Value");
            }
        }
        
        public static string ValueAndPercentage
        {
            get
            {
                return resourceManager.GetString("ValueAndPercentage");
            }
        }
        
        public static string ValueAndVariancePercentage
        {
            get
            {
                return resourceManager.GetString("ValueAndVariancePercentage");
            }
        }
        
        public static string ValueCard
        {
            get
            {
                return resourceManager.GetString("ValueCard");
            }
        }
        
        public static string ValueIsMissingInBracket
        {
            get
            {
                return resourceManager.GetString("ValueIsMissingInBracket");
            }
        }
        
        public static string ValueIsRequired
        {
            get
            {
                return resourceManager.GetString("ValueIsRequired");
            }
        }
        
        public static string ValueMeasure
        {
            get
            {
                return resourceManager.GetString("ValueMeasure");
            }
        }
        
        public static string ValueMustBeAnInteger
        {
            get
            {
                return resourceManager.GetString("ValueMustBeAnInteger");
            }
        }
        
        public static string ValueMustBeANumber
        {
            get
            {
                return resourceManager.GetString("ValueMustBeANumber");
            }
        }
        
        public static string ValueMustBeAPositiveIntegerNumber
        {
            get
            {
                return resourceManager.GetString("ValueMustBeAPositiveIntegerNumber");
            }
        }
        
        /// <summary>
        /// The blank-allowed and blank-forbidden versions are separate entries. These getters
        /// validate no input, so which message appears depends only on which property the caller
        /// reads.
        /// </summary>
        public static string ValueMustBeEitherBlankOrAnInteger
        {
            get
            {
                return resourceManager.GetString("ValueMustBeEitherBlankOrAnInteger");
            }
        }
        
        public static string ValueMustBeEitherBlankOrAPositiveIntegerNumber
        {
            get
            {
                return resourceManager.GetString("ValueMustBeEitherBlankOrAPositiveIntegerNumber");
            }
        }
        
        /// <summary>
        /// The number 10000 appears only in the key and the stored text, and no comparison happens
        /// here. A different limit would need a new key and entry, because this getter cannot put a
        /// number into the text.
        /// </summary>
        public static string ValueMustBeLessThan10000
        {
            get
            {
                return resourceManager.GetString("ValueMustBeLessThan10000");
            }
        }
        
        public static string ValueMustBePositive
        {
            get
            {
                return resourceManager.GetString("ValueMustBePositive");
            }
        }
        
        public static string ValueOnly
        {
            get
            {
                return resourceManager.GetString("ValueOnly");
            }
        }
        
        public static string ValueOrValues
        {
            get
            {
                return resourceManager.GetString("ValueOrValues");
            }
        }
        
        public static string Values
        {
            get
            {
                return resourceManager.GetString("Values");
            }
        }
        
        public static string Variance
        {
            get
            {
                return resourceManager.GetString("Variance");
            }
        }
        
        public static string VarianceEndMonth
        {
            get
            {
                return resourceManager.GetString("VarianceEndMonth");
            }
        }
        
        public static string VariancePercentageOnly
        {
            get
            {
                return resourceManager.GetString("VariancePercentageOnly");
            }
        }
        
        public static string Variances
        {
            get
            {
                return resourceManager.GetString("Variances");
            }
        }
        
        public static string VarianceStartMonth
        {
            get
            {
                return resourceManager.GetString("VarianceStartMonth");
            }
        }
        
        public static string VarianceStream
        {
            get
            {
                return resourceManager.GetString("VarianceStream");
            }
        }
        
        public static string VarianceStreamPeriod
        {
            get
            {
                return resourceManager.GetString("VarianceStreamPeriod");
            }
        }
        
        /// <summary>
        /// The last two entries differ only in tense. Each returns the text of its own entry and
        /// reports no verification state.
        /// </summary>
        public static string Verified
        {
            get
            {
                return resourceManager.GetString("Verified");
            }
        }
        
        public static string Verifying
        {
            get
            {
                return resourceManager.GetString("Verifying");
            }
        }
    }
}
