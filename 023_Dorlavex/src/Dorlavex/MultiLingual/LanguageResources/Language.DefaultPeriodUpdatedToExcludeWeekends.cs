/*
 * Exposes display text as read-only static string properties of the Language class, each fetching
 * its value from the shared resourceManager with a key spelled exactly like the property's own
 * name. Every property is expression-bodied, so the lookup runs on each read and nothing is
 * stored. Callers get whatever resourceManager returns at that moment. No property takes
 * arguments, checks input or formats text; turning a message into a filled-in sentence is left to
 * the caller. The properties share no state beyond resourceManager, so they can be read in any
 * order.
 */
namespace Dorlavex.MultiLingual.LanguageResources
{
    public static partial class Language
    {
        /// <summary>
        /// The string literal, not the property name, decides which entry is read. Renaming the
        /// property alone keeps returning the same text, while editing the literal points it at a
        /// different entry.
        /// </summary>
        public static string DefaultPeriodUpdatedSuccessfully => resourceManager.GetString("DefaultPeriodUpdatedSuccessfully");

        /// <summary>
        /// Each key here matches its property name letter for letter. Keeping that pairing lets a
        /// maintainer go from a resource entry to its accessor by searching for the key, so a new
        /// property should follow the same pattern.
        /// </summary>
        public static string DefaultProperty => resourceManager.GetString("DefaultProperty");

        /// <summary>
        /// A property read is a fresh GetString call, so code that reads this in a loop repeats the
        /// lookup every time. A caller that needs the value many times can read it once into a
        /// local.
        /// </summary>
        public static string DefaultRestriction => resourceManager.GetString("DefaultRestriction");

        public static string DefaultSelectPlaceholder => resourceManager.GetString("DefaultSelectPlaceholder");

        public static string DefaultShowNetZero => resourceManager.GetString("DefaultShowNetZero");

        public static string DefaultViewSetTo => resourceManager.GetString("DefaultViewSetTo");

        /// <summary>
        /// Upper-case snake-style keys such as this one are separate entries from any mixed-case
        /// key with similar words; the lookup uses the literal exactly as written.
        /// </summary>
        public static string DEFAULT_STATEMENT_CANNOT_BE_DELETED => resourceManager.GetString("DEFAULT_STATEMENT_CANNOT_BE_DELETED");

        public static string DefinedPeriod => resourceManager.GetString("DefinedPeriod");

        /// <summary>
        /// DefinedPeriodDoesNotExist and DefinedPeriodIsUnavailable are two independent keys.
        /// Neither property checks whether a period exists; each only returns the stored message.
        /// </summary>
        public static string DefinedPeriodDoesNotExist => resourceManager.GetString("DefinedPeriodDoesNotExist");

        public static string DefinedPeriodIsUnavailable => resourceManager.GetString("DefinedPeriodIsUnavailable");

        public static string DefinedPeriods => resourceManager.GetString("DefinedPeriods");

        /// <summary>
        /// Delete, Deleted, Delete_ and DeleteEllipsis are four separate lookups. The code derives
        /// none of them from another, so changing the text of one leaves the others as they are.
        /// </summary>
        public static string Delete => resourceManager.GetString("Delete");

        public static string DeleteAccount => resourceManager.GetString("DeleteAccount");

        public static string DeleteAnyway => resourceManager.GetString("DeleteAnyway");

        public static string DeleteColumnLayout => resourceManager.GetString("DeleteColumnLayout");

        public static string DeleteColumnLayoutMessage => resourceManager.GetString("DeleteColumnLayoutMessage");

        public static string DeleteConfiguration => resourceManager.GetString("DeleteConfiguration");

        public static string Deleted => resourceManager.GetString("Deleted");

        public static string DeleteDashboard => resourceManager.GetString("DeleteDashboard");

        public static string DeletedBy => resourceManager.GetString("DeletedBy");

        /// <summary>
        /// The part of the name after the underscore is part of the key, so DeletedItem_Brackets is
        /// read as its own entry rather than as a variant of another key.
        /// </summary>
        public static string DeletedItem_Brackets => resourceManager.GetString("DeletedItem_Brackets");

        public static string DeletedOn => resourceManager.GetString("DeletedOn");

        public static string DeleteEllipsis => resourceManager.GetString("DeleteEllipsis");

        public static string DeleteFailed => resourceManager.GetString("DeleteFailed");

        public static string DeleteFavourite => resourceManager.GetString("DeleteFavourite");

        public static string DeleteGroupingMessage => resourceManager.GetString("DeleteGroupingMessage");

        public static string DeleteLayout => resourceManager.GetString("DeleteLayout");

        /// <summary>
        /// DeleteNOtherRules and DeleteNRules hand back the raw stored text. Nothing here inserts a
        /// count, so any value has to be merged in by the code that shows the message.
        /// </summary>
        public static string DeleteNOtherRules => resourceManager.GetString("DeleteNOtherRules");

        public static string DeleteNRules => resourceManager.GetString("DeleteNRules");

        public static string DeleteParameter => resourceManager.GetString("DeleteParameter");

        public static string DeletePostedTransactions => resourceManager.GetString("DeletePostedTransactions");

        public static string DeleteRestrictionForUsers_OverridesOtherChanges => resourceManager.GetString("DeleteRestrictionForUsers_OverridesOtherChanges");

        public static string DeleteRules => resourceManager.GetString("DeleteRules");

        public static string DeleteThisGrouping => resourceManager.GetString("DeleteThisGrouping");

        public static string DeleteUnpostedTransactions => resourceManager.GetString("DeleteUnpostedTransactions");

        /// <summary>
        /// A trailing underscore makes Delete_ a distinct key from Delete. The two can hold
        /// different text, and a caller must pick the property whose key holds the wording it
        /// needs.
        /// </summary>
        public static string Delete_ => resourceManager.GetString("Delete_");

        public static string Deleting => resourceManager.GetString("Deleting");

        public static string DeletingProject => resourceManager.GetString("DeletingProject");

        public static string DeletingWillAlsoRemoveUnpostedTransactions => resourceManager.GetString("DeletingWillAlsoRemoveUnpostedTransactions");

        public static string DemoteDatabaseSequence => resourceManager.GetString("DemoteDatabaseSequence");

        public static string Descending => resourceManager.GetString("Descending");

        public static string DescribeYourChangesHere => resourceManager.GetString("DescribeYourChangesHere");

        public static string Description => resourceManager.GetString("Description");

        public static string DescriptionColon => resourceManager.GetString("DescriptionColon");

        public static string Description_ => resourceManager.GetString("Description_");

        /// <summary>
        /// The key literal here has the same spelling as the property name. Any change must be made
        /// to both the literal and the resource entry name together, or the lookup no longer finds
        /// the entry.
        /// </summary>
        public static string Desginer_BuildScreen_Schedule_After_sync_of_all_selected_sources => resourceManager.GetString("Desginer_BuildScreen_Schedule_After_sync_of_all_selected_sources");

        public static string Design => resourceManager.GetString("Design");

        public static string DesignCanNotBeSavedDueToRebatesReferences => resourceManager.GetString("DesignCanNotBeSavedDueToRebatesReferences");

        public static string DesignDatabase => resourceManager.GetString("DesignDatabase");

        /// <summary>
        /// The Designer_BuildScreen_Detail_ group only supplies text. No timing or build step is
        /// measured here, so any figures shown with these messages come from the caller.
        /// </summary>
        public static string Designer_BuildScreen_Detail_Build_Completed_in_time => resourceManager.GetString("Designer_BuildScreen_Detail_Build_Completed_in_time");

        public static string Designer_BuildScreen_Detail_Build_Database_created_in_time => resourceManager.GetString("Designer_BuildScreen_Detail_Build_Database_created_in_time");

        public static string Designer_BuildScreen_Detail_Dimensions_created_and_loaded_in_time => resourceManager.GetString("Designer_BuildScreen_Detail_Dimensions_created_and_loaded_in_time");

        public static string Designer_BuildScreen_Detail_Metadata_loaded_in_time => resourceManager.GetString("Designer_BuildScreen_Detail_Metadata_loaded_in_time");

        public static string Designer_BuildScreen_Detail_Streams_Created_and_Loaded_in_time => resourceManager.GetString("Designer_BuildScreen_Detail_Streams_Created_and_Loaded_in_time");

        public static string Designer_BuildScreen_Detail_Summarising_Completed_in_time => resourceManager.GetString("Designer_BuildScreen_Detail_Summarising_Completed_in_time");

        /// <summary>
        /// The double underscore after Detail is part of this key, so the literal must keep both
        /// underscores to reach the same entry.
        /// </summary>
        public static string Designer_BuildScreen_Detail__data_item_contains_mappings_to_a_dimension_and_one_or_more_of_its_groups => resourceManager.GetString("Designer_BuildScreen_Detail__data_item_contains_mappings_to_a_dimension_and_one_or_more_of_its_groups");

        public static string Designer_BuildScreen_Schedule => resourceManager.GetString("Designer_BuildScreen_Schedule");

        /// <summary>
        /// This entry and the Desginer_ entry above are separate keys with different spellings of
        /// the first word. Each property reads only its own entry.
        /// </summary>
        public static string Designer_BuildScreen_Schedule_After_sync_of_any_source_used_in_this_design => resourceManager.GetString("Designer_BuildScreen_Schedule_After_sync_of_any_source_used_in_this_design");

        public static string Designer_BuildScreen_Type_BUILD => resourceManager.GetString("Designer_BuildScreen_Type_BUILD");

        public static string Designer_BuildScreen_Type_WARNING => resourceManager.GetString("Designer_BuildScreen_Type_WARNING");

        public static string Designer_Data_is_not_accessible => resourceManager.GetString("Designer_Data_is_not_accessible");

        public static string Designer_Expression => resourceManager.GetString("Designer_Expression");

        /// <summary>
        /// Designer_Incorrect_Syntax_near_the_keyword and Designer_Invalid_Column_Name are message
        /// text only. No parsing or column check happens in these accessors.
        /// </summary>
        public static string Designer_Incorrect_Syntax_near_the_keyword => resourceManager.GetString("Designer_Incorrect_Syntax_near_the_keyword");

        public static string Designer_Invalid_Column_Name => resourceManager.GetString("Designer_Invalid_Column_Name");

        public static string Designer_VersionsScreen_by_Unknown => resourceManager.GetString("Designer_VersionsScreen_by_Unknown");

        public static string Designer_VersionsScreen_Hide_Changes => resourceManager.GetString("Designer_VersionsScreen_Hide_Changes");

        public static string Designer_VersionsScreen_Indexing => resourceManager.GetString("Designer_VersionsScreen_Indexing");

        public static string Designer_VersionsScreen_Previous => resourceManager.GetString("Designer_VersionsScreen_Previous");

        public static string Designer_VersionsScreen_Show_Changes => resourceManager.GetString("Designer_VersionsScreen_Show_Changes");

        public static string DesignIsInvalidCheckDatabaseVersionIsValid => resourceManager.GetString("DesignIsInvalidCheckDatabaseVersionIsValid");

        public static string DesignVersion => resourceManager.GetString("DesignVersion");

        /// <summary>
        /// DesignVersion and DesignVersionFoundToBeOutdated are read separately. No version
        /// comparison is made in this class; the property just returns the stored string.
        /// </summary>
        public static string DesignVersionFoundToBeOutdated => resourceManager.GetString("DesignVersionFoundToBeOutdated");

        public static string DesktopView => resourceManager.GetString("DesktopView");

        public static string Detail => resourceManager.GetString("Detail");

        public static string DetailedLogs => resourceManager.GetString("DetailedLogs");

        public static string Details => resourceManager.GetString("Details");

        /// <summary>
        /// This key is upper-case snake style like the other all-caps entries. Reading it performs
        /// no validation of any detail type.
        /// </summary>
        public static string DETAIL_TYPE_MUST_BE_CALCULATION_GROUP_OR_BALANCE => resourceManager.GetString("DETAIL_TYPE_MUST_BE_CALCULATION_GROUP_OR_BALANCE");

        public static string Dialog => resourceManager.GetString("Dialog");

        public static string Difference => resourceManager.GetString("Difference");

        public static string DifferentCriteria => resourceManager.GetString("DifferentCriteria");

        public static string Dimension => resourceManager.GetString("Dimension");

        public static string DimensionCount => resourceManager.GetString("DimensionCount");

        public static string DimensionDoesNotExist => resourceManager.GetString("DimensionDoesNotExist");

        public static string DimensionName => resourceManager.GetString("DimensionName");

        /// <summary>
        /// The limit mentioned in this key's name is not enforced by the property; it only returns
        /// the message text, and any length check runs wherever the message is raised.
        /// </summary>
        public static string DimensionNameCannotBeLongerThan50Characters => resourceManager.GetString("DimensionNameCannotBeLongerThan50Characters");

        /// <summary>
        /// The characters referred to by this message are not listed in code here, so changing the
        /// allowed set needs no edit in this accessor.
        /// </summary>
        public static string DimensionNameCannotContainTheseCharacters_ => resourceManager.GetString("DimensionNameCannotContainTheseCharacters_");

        public static string DimensionNameCannotStartWithASpace => resourceManager.GetString("DimensionNameCannotStartWithASpace");

        public static string DimensionNameIsRequired => resourceManager.GetString("DimensionNameIsRequired");

        /// <summary>
        /// DimensionNameMustBeUnique, DimensionNameIsRequired and the other DimensionName messages
        /// are independent lookups with no shared logic, so they can be reworded one at a time.
        /// </summary>
        public static string DimensionNameMustBeUnique => resourceManager.GetString("DimensionNameMustBeUnique");

        public static string Dimensions => resourceManager.GetString("Dimensions");

        /// <summary>
        /// Dimension_Hidden and Dimension_Visible are separate keys. Nothing here reads or toggles
        /// a dimension's visibility.
        /// </summary>
        public static string Dimension_Hidden => resourceManager.GetString("Dimension_Hidden");

        public static string Dimension_Visible => resourceManager.GetString("Dimension_Visible");

        public static string DisableNewExperience => resourceManager.GetString("DisableNewExperience");

        public static string DisableNewLayout => resourceManager.GetString("DisableNewLayout");

        public static string DisableRememberMeOnSignInPage => resourceManager.GetString("DisableRememberMeOnSignInPage");

        public static string Discard => resourceManager.GetString("Discard");

        public static string DiscardChanges => resourceManager.GetString("DiscardChanges");

        public static string DiscardRestrictionChangesOn_ => resourceManager.GetString("DiscardRestrictionChangesOn_");

        public static string Display => resourceManager.GetString("Display");

        public static string DisplayFormat => resourceManager.GetString("DisplayFormat");

        public static string DisplayName => resourceManager.GetString("DisplayName");

        public static string DisplayNameCannotBeBlank => resourceManager.GetString("DisplayNameCannotBeBlank");

        /// <summary>
        /// DisplayNameLC is its own entry. The code does not lower-case DisplayName to produce it,
        /// so the two texts must be kept in step in the resources if they are meant to match.
        /// </summary>
        public static string DisplayNameLC => resourceManager.GetString("DisplayNameLC");

        public static string DisplayNameMustBeUnique => resourceManager.GetString("DisplayNameMustBeUnique");

        /// <summary>
        /// Chart-type conditions in this message are not evaluated here; the accessor returns the
        /// same stored text whatever chart is in use.
        /// </summary>
        public static string DisplayNotAvailableForChartTypeMessage => resourceManager.GetString("DisplayNotAvailableForChartTypeMessage");

        public static string DisplayPrecision => resourceManager.GetString("DisplayPrecision");

        public static string DoesNotContain => resourceManager.GetString("DoesNotContain");

        public static string DoesNotStartWith => resourceManager.GetString("DoesNotStartWith");

        public static string Domain => resourceManager.GetString("Domain");

        /// <summary>
        /// The key is used exactly as it stands, including the trailing _at. Nothing in the
        /// property checks any domain value.
        /// </summary>
        public static string DomainMustStartWithA_at => resourceManager.GetString("DomainMustStartWithA_at");

        public static string Done => resourceManager.GetString("Done");

        public static string DoNothing => resourceManager.GetString("DoNothing");

        public static string DoNotShowAgain => resourceManager.GetString("DoNotShowAgain");

        public static string DoNotSplit => resourceManager.GetString("DoNotSplit");

        public static string Donut => resourceManager.GetString("Donut");

        /// <summary>
        /// DonutChartsDoNotSupportThisMode and DonutChartsOnlySupportOneMeasure only supply text.
        /// The one-measure rule in the name is not counted or checked here.
        /// </summary>
        public static string DonutChartsDoNotSupportThisMode => resourceManager.GetString("DonutChartsDoNotSupportThisMode");

        public static string DonutChartsOnlySupportOneMeasure => resourceManager.GetString("DonutChartsOnlySupportOneMeasure");

        public static string Down => resourceManager.GetString("Down");

        public static string Download => resourceManager.GetString("Download");

        public static string DownloadComplete => resourceManager.GetString("DownloadComplete");

        public static string DownloadFailed => resourceManager.GetString("DownloadFailed");

        public static string DownloadInProgress => resourceManager.GetString("DownloadInProgress");

        public static string DownloadSync => resourceManager.GetString("DownloadSync");

        public static string DoYouWishToContinue => resourceManager.GetString("DoYouWishToContinue");

        public static string Drag => resourceManager.GetString("Drag");

        public static string DragHere => resourceManager.GetString("DragHere");

        public static string DragLevelsHere => resourceManager.GetString("DragLevelsHere");

        /// <summary>
        /// Long keys like this one must match the resource entry character for character. Wrapping
        /// or shortening the literal would make the lookup miss the entry.
        /// </summary>
        public static string DropOnTheDataItemToGetOptionsToReplaceTheItemOrCreateANewItemWithClonedMappingsFromTheOriginal => resourceManager.GetString("DropOnTheDataItemToGetOptionsToReplaceTheItemOrCreateANewItemWithClonedMappingsFromTheOriginal");

        public static string Dr_ => resourceManager.GetString("Dr_");

        public static string DualAxis => resourceManager.GetString("DualAxis");

        /// <summary>
        /// The Duplicated... messages are plain lookups. None of them finds duplicates; they return
        /// the text that the code which found the duplicates then shows.
        /// </summary>
        public static string DuplicatedBudgetName => resourceManager.GetString("DuplicatedBudgetName");

        public static string DuplicatedDimensionNames_ => resourceManager.GetString("DuplicatedDimensionNames_");

        public static string DuplicatedDimensionPropertyNames_ForDimension_ => resourceManager.GetString("DuplicatedDimensionPropertyNames_ForDimension_");

        public static string DuplicatedMeasureNames_ => resourceManager.GetString("DuplicatedMeasureNames_");

        public static string DuplicatedStreamNames_ => resourceManager.GetString("DuplicatedStreamNames_");

        public static string DuplicatedStreamPropertyNames_ => resourceManager.GetString("DuplicatedStreamPropertyNames_");

        public static string DuplicatedTitlesBetweenDimensionPropertiesAndMeasures_ => resourceManager.GetString("DuplicatedTitlesBetweenDimensionPropertiesAndMeasures_");

        public static string DuplicatedTitlesBetweenStreamPropertiesAndMeasures_ => resourceManager.GetString("DuplicatedTitlesBetweenStreamPropertiesAndMeasures_");

        public static string DuplicatedTransformedTitles_ => resourceManager.GetString("DuplicatedTransformedTitles_");

        public static string DuplicateID => resourceManager.GetString("DuplicateID");

        public static string DuplicateName => resourceManager.GetString("DuplicateName");

        /// <summary>
        /// DUPLICATE_CUSTOM_ACTION_DATABASE_EXISTS and DUPLICATE_USER_MAPPING are separate from
        /// DuplicateID and DuplicateName. Key case matters, so the upper-case literals must not be
        /// normalized.
        /// </summary>
        public static string DUPLICATE_CUSTOM_ACTION_DATABASE_EXISTS => resourceManager.GetString("DUPLICATE_CUSTOM_ACTION_DATABASE_EXISTS");

        public static string DUPLICATE_USER_MAPPING => resourceManager.GetString("DUPLICATE_USER_MAPPING");

        public static string Duration => resourceManager.GetString("Duration");

        public static string Duration_Min => resourceManager.GetString("Duration_Min");

        public static string EachBracketNeedsAPaymentAmount => resourceManager.GetString("EachBracketNeedsAPaymentAmount");

        /// <summary>
        /// The literal is kept exactly as the resource entry name is written, so its spelling must
        /// not be changed on one side only.
        /// </summary>
        public static string EachFilterConditionNeedsAtLestOneValue => resourceManager.GetString("EachFilterConditionNeedsAtLestOneValue");

        /// <summary>
        /// The three EachUserNeedsAccessToAtLeastOne... messages differ only in the last word of
        /// the key. Each reads its own entry, and no access rule is checked here.
        /// </summary>
        public static string EachUserNeedsAccessToAtLeastOneDimension => resourceManager.GetString("EachUserNeedsAccessToAtLeastOneDimension");

        public static string EachUserNeedsAccessToAtLeastOneMeasure => resourceManager.GetString("EachUserNeedsAccessToAtLeastOneMeasure");

        public static string EachUserNeedsAccessToAtLeastOneStream => resourceManager.GetString("EachUserNeedsAccessToAtLeastOneStream");

        public static string Edit => resourceManager.GetString("Edit");

        public static string EditableCalculationDate => resourceManager.GetString("EditableCalculationDate");

        public static string EditAlert => resourceManager.GetString("EditAlert");

        public static string EditAnotherUser => resourceManager.GetString("EditAnotherUser");

        public static string EditDashboard => resourceManager.GetString("EditDashboard");

        public static string EditDatabase => resourceManager.GetString("EditDatabase");

        public static string EditDatabaseDescriptionCaption => resourceManager.GetString("EditDatabaseDescriptionCaption");

        public static string EditDatabaseDescriptionPlaceholder => resourceManager.GetString("EditDatabaseDescriptionPlaceholder");

        public static string EditFavourite => resourceManager.GetString("EditFavourite");

        public static string EditForEveryone => resourceManager.GetString("EditForEveryone");

        public static string EditingDisabled => resourceManager.GetString("EditingDisabled");

        public static string EditingEnabled => resourceManager.GetString("EditingEnabled");

        public static string EditStatements => resourceManager.GetString("EditStatements");

        public static string EditStream => resourceManager.GetString("EditStream");

        public static string EditView => resourceManager.GetString("EditView");

        public static string EditViewInANewTab => resourceManager.GetString("EditViewInANewTab");

        public static string Edit_Rules => resourceManager.GetString("Edit_Rules");

        /// <summary>
        /// The licence condition in the key name is not checked by this property, which returns
        /// text whatever the user count is.
        /// </summary>
        public static string EitherDisableAnotherUserOrPurchaseMoreUserLicences => resourceManager.GetString("EitherDisableAnotherUserOrPurchaseMoreUserLicences");

        public static string EitherReceivableOrPayableMustBeEnabled => resourceManager.GetString("EitherReceivableOrPayableMustBeEnabled");

        public static string Element => resourceManager.GetString("Element");

        public static string Ellipsis => resourceManager.GetString("Ellipsis");

        public static string Else => resourceManager.GetString("Else");

        public static string Email => resourceManager.GetString("Email");

        public static string EmailAddress => resourceManager.GetString("EmailAddress");

        public static string EmailDetails => resourceManager.GetString("EmailDetails");

        public static string EmailDetailsToUser => resourceManager.GetString("EmailDetailsToUser");

        public static string EmailHasBeenSent => resourceManager.GetString("EmailHasBeenSent");

        public static string EmailIsInvalid => resourceManager.GetString("EmailIsInvalid");

        public static string EmailIsRequired => resourceManager.GetString("EmailIsRequired");

        public static string EmailMustBeUnique => resourceManager.GetString("EmailMustBeUnique");

        public static string EmailNotes => resourceManager.GetString("EmailNotes");

        public static string EmailNotifications => resourceManager.GetString("EmailNotifications");

        public static string EmailsSent => resourceManager.GetString("EmailsSent");

        public static string EmailSubject => resourceManager.GetString("EmailSubject");

        public static string EmbedView => resourceManager.GetString("EmbedView");

        public static string Emoji => resourceManager.GetString("Emoji");

        /// <summary>
        /// Emoji, EmojiOne, EmojiTwo and EmojiThree are four independent lookups. Placing
        /// EmojiThree before EmojiTwo in the source has no effect at runtime, because member order
        /// does not change which key is read.
        /// </summary>
        public static string EmojiOne => resourceManager.GetString("EmojiOne");

        public static string EmojiThree => resourceManager.GetString("EmojiThree");

        public static string EmojiTwo => resourceManager.GetString("EmojiTwo");

        public static string Enable => resourceManager.GetString("Enable");

        public static string Enabled => resourceManager.GetString("Enabled");

        /// <summary>
        /// The _Q part belongs to the key, so Enabled_Q is read separately from Enabled and can
        /// hold different text.
        /// </summary>
        public static string Enabled_Q => resourceManager.GetString("Enabled_Q");

        public static string EnableEdit => resourceManager.GetString("EnableEdit");

        public static string EnableNewExperience => resourceManager.GetString("EnableNewExperience");

        public static string EnableNewLayout => resourceManager.GetString("EnableNewLayout");

        public static string EnableRateLimiting => resourceManager.GetString("EnableRateLimiting");

        public static string EnableSAML => resourceManager.GetString("EnableSAML");

        public static string EnableSnapshots => resourceManager.GetString("EnableSnapshots");

        public static string End => resourceManager.GetString("End");

        public static string EndDate => resourceManager.GetString("EndDate");

        /// <summary>
        /// No dates are compared here. EndDateMustBeAfterStartDate returns only the message, and
        /// the comparison belongs to whatever code decides to show it.
        /// </summary>
        public static string EndDateMustBeAfterStartDate => resourceManager.GetString("EndDateMustBeAfterStartDate");

        public static string Ends => resourceManager.GetString("Ends");

        public static string EndTime => resourceManager.GetString("EndTime");

        public static string EndYear => resourceManager.GetString("EndYear");

        /// <summary>
        /// This property returns text without comparing any years. The direction of the comparison
        /// stated in its name is not enforced anywhere in this class.
        /// </summary>
        public static string EndYearCanNotBeGreaterThanStartYear => resourceManager.GetString("EndYearCanNotBeGreaterThanStartYear");

        public static string EnhancedSamlSecurity => resourceManager.GetString("EnhancedSamlSecurity");

        public static string EnterADateForDateTime => resourceManager.GetString("EnterADateForDateTime");

        public static string EnterAName => resourceManager.GetString("EnterAName");

        public static string EnterBudgetName => resourceManager.GetString("EnterBudgetName");

        public static string EnterGroupName => resourceManager.GetString("EnterGroupName");

        public static string Entity => resourceManager.GetString("Entity");

        public static string EntityID => resourceManager.GetString("EntityID");

        public static string EntityName => resourceManager.GetString("EntityName");

        /// <summary>
        /// ENTITY_REQUIRED_WHEN_DIMENSION_SET is message text only. The condition it describes is
        /// not tested by the accessor.
        /// </summary>
        public static string ENTITY_REQUIRED_WHEN_DIMENSION_SET => resourceManager.GetString("ENTITY_REQUIRED_WHEN_DIMENSION_SET");

        public static string Environment => resourceManager.GetString("Environment");

        public static string EnvironmentSettings => resourceManager.GetString("EnvironmentSettings");

        /// <summary>
        /// Equals_, Equals_CAPS, EqualTo, EqualTo_Cap and EqualTo_LC are five distinct keys. The
        /// code does not change case to turn one into another, so each capitalized form needs its
        /// own resource entry.
        /// </summary>
        public static string Equals_ => resourceManager.GetString("Equals_");

        public static string Equals_CAPS => resourceManager.GetString("Equals_CAPS");

        public static string EqualTo => resourceManager.GetString("EqualTo");

        public static string EqualTo_Cap => resourceManager.GetString("EqualTo_Cap");

        public static string EqualTo_LC => resourceManager.GetString("EqualTo_LC");

        public static string EqualWidth => resourceManager.GetString("EqualWidth");

        public static string Equity => resourceManager.GetString("Equity");

        public static string EquityAccount => resourceManager.GetString("EquityAccount");

        public static string EquityAccounts => resourceManager.GetString("EquityAccounts");

        public static string EquityAccountsBody => resourceManager.GetString("EquityAccountsBody");

        /// <summary>
        /// EQUITY_CANNOT_BE_RENAMED_OR_DELETED and EQUITY_NAME_RESERVED return messages. Nothing
        /// here blocks a rename or reserves a name.
        /// </summary>
        public static string EQUITY_CANNOT_BE_RENAMED_OR_DELETED => resourceManager.GetString("EQUITY_CANNOT_BE_RENAMED_OR_DELETED");

        public static string EQUITY_NAME_RESERVED => resourceManager.GetString("EQUITY_NAME_RESERVED");

        public static string Error => resourceManager.GetString("Error");

        public static string ErrorCreatingSQLView => resourceManager.GetString("ErrorCreatingSQLView");

        public static string ErrorDeletingItem => resourceManager.GetString("ErrorDeletingItem");

        public static string ErrorIn_ => resourceManager.GetString("ErrorIn_");

        public static string ErrorItemNameAlreadyExist => resourceManager.GetString("ErrorItemNameAlreadyExist");

        public static string ErrorItemNotFound => resourceManager.GetString("ErrorItemNotFound");

        public static string ErrorLoadingColumns => resourceManager.GetString("ErrorLoadingColumns");

        public static string ErrorLogs => resourceManager.GetString("ErrorLogs");

        public static string ErrorPreviewingRows => resourceManager.GetString("ErrorPreviewingRows");

        public static string ErrorRebates => resourceManager.GetString("ErrorRebates");

        public static string ErrorReport => resourceManager.GetString("ErrorReport");

        public static string Errors => resourceManager.GetString("Errors");

        public static string ErrorsAndWarnings => resourceManager.GetString("ErrorsAndWarnings");

        public static string ErrorSharingThisEntity => resourceManager.GetString("ErrorSharingThisEntity");

        public static string ErrorSigningInWithSso => resourceManager.GetString("ErrorSigningInWithSso");

        public static string ErrorSourceContainsItems => resourceManager.GetString("ErrorSourceContainsItems");

        public static string ErrorSourceNameAlreadyExist => resourceManager.GetString("ErrorSourceNameAlreadyExist");

        public static string ErrorSourceNotFound => resourceManager.GetString("ErrorSourceNotFound");

        public static string ErrorUpdatingDetails => resourceManager.GetString("ErrorUpdatingDetails");

        /// <summary>
        /// Error_CAPS and Error are separate entries, so upper-case display is supplied by the
        /// resource text rather than computed from Error.
        /// </summary>
        public static string Error_CAPS => resourceManager.GetString("Error_CAPS");

        /// <summary>
        /// No period values are collected or compared here. The uniqueness rule in the key name is
        /// only the wording of the message.
        /// </summary>
        public static string EveryPeriodValueMustBeUnique => resourceManager.GetString("EveryPeriodValueMustBeUnique");

        public static string Example_ => resourceManager.GetString("Example_");

        public static string Excel => resourceManager.GetString("Excel");

        public static string Exception => resourceManager.GetString("Exception");

        /// <summary>
        /// The property does no number parsing. It supplies the message for a caller that has
        /// already found an exchange-rate value not to be a number.
        /// </summary>
        public static string ExchangeRateValuePlaceholderIsNotANumber => resourceManager.GetString("ExchangeRateValuePlaceholderIsNotANumber");

        /// <summary>
        /// Exclude, Excluded, Excludes, ExcludeSelections and ExcludesParentheses are five separate
        /// lookups with no text shared between them in code.
        /// </summary>
        public static string Exclude => resourceManager.GetString("Exclude");

        public static string Excluded => resourceManager.GetString("Excluded");

        public static string Excludes => resourceManager.GetString("Excludes");

        public static string ExcludeSelections => resourceManager.GetString("ExcludeSelections");

        public static string ExcludesParentheses => resourceManager.GetString("ExcludesParentheses");

        /// <summary>
        /// This accessor, like each one above, repeats the lookup on every access. Holding the
        /// returned string keeps the text from that read, while reading the property again fetches
        /// it anew.
        /// </summary>
        public static string ExcludeWeekends => resourceManager.GetString("ExcludeWeekends");
    }
}
