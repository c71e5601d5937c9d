/*
 * Exposes translated interface text as static read-only properties of the partial Language class,
 * one property per resource entry. Every getter calls resourceManager.GetString at the moment it
 * is read, with a key identical to the property's own name, and caches nothing. The text therefore
 * follows whatever culture and resources the shared resource manager resolves at each read. Two
 * properties also run the looked-up text through string.Replace so that brand.Core.Name replaces
 * the default product name; the rest return the entry exactly as stored. The getters need no call
 * order, but resourceManager, and brand for the two branded properties, must be non-null when a
 * getter runs.
 */
using Dorlavex.Branding;
using System;
using System.Collections.Generic;
using System.Resources;

namespace Dorlavex.MultiLingual.LanguageResources
{
    public static partial class Language
    {
        /// <summary>
        /// Each read performs a fresh lookup, so code that keeps the returned string keeps the text
        /// from that moment. ResourceManager.GetString with no culture argument uses the current
        /// thread's CurrentUICulture and falls back through parent cultures to the neutral
        /// resources. A culture change between two reads can therefore give two different strings.
        /// </summary>
        public static string ID { get { return resourceManager.GetString("ID"); } }

        /// <summary>
        /// When no resource set in the fallback chain holds the key, GetString returns null, and
        /// plain properties such as this one hand that null straight to the caller. Callers that
        /// concatenate or measure the text get an empty insertion or a NullReferenceException,
        /// depending on how they use it.
        /// </summary>
        public static string IdDoesNotMatch { get { return resourceManager.GetString("IdDoesNotMatch"); } }

        /// <summary>
        /// Identifier and ID are separate keys with separate entries. Making the two show the same
        /// wording means editing both entries, because neither property reads the other.
        /// </summary>
        public static string Identifier { get { return resourceManager.GetString("Identifier"); } }

        /// <summary>
        /// The string literal, not the property name, decides which entry is read. Renaming the
        /// property alone leaves lookups working. Changing the literal without adding a matching
        /// resource entry makes the getter return null.
        /// </summary>
        public static string IdentityProviderIDP { get { return resourceManager.GetString("IdentityProviderIDP"); } }

        public static string IDOrDetailSearch { get { return resourceManager.GetString("IDOrDetailSearch"); } }

        /// <summary>
        /// The property performs no formatting and no substitution. Any placeholder text in the
        /// stored entry reaches the caller untouched.
        /// </summary>
        public static string IdPNameUnavailable { get { return resourceManager.GetString("IdPNameUnavailable"); } }

        public static string IDSearch { get { return resourceManager.GetString("IDSearch"); } }

        public static string IDSourceOrDetailSearch { get { return resourceManager.GetString("IDSourceOrDetailSearch"); } }

        /// <summary>
        /// If and IfThen are separate short entries. The class never joins fragments together, so
        /// any sentence built from them is assembled wherever they are read.
        /// </summary>
        public static string If { get { return resourceManager.GetString("If"); } }

        public static string IfANewDimensionAppearsYouWillBeAlerted { get { return resourceManager.GetString("IfANewDimensionAppearsYouWillBeAlerted"); } }

        public static string IfThen { get { return resourceManager.GetString("IfThen"); } }

        /// <summary>
        /// Long keys follow the same rule as short ones: the literal must match the resource
        /// entry's name exactly, character for character. Long keys are easy to mistype when an
        /// entry is added or renamed in the resource file.
        /// </summary>
        public static string IfTheSelectedAreaContainsAFileWithTheSameNameTheFileYoureUploadingWillReplaceIt { get { return resourceManager.GetString("IfTheSelectedAreaContainsAFileWithTheSameNameTheFileYoureUploadingWillReplaceIt"); } }

        public static string IfYouContinueToHaveProblems { get { return resourceManager.GetString("IfYouContinueToHaveProblems"); } }

        /// <summary>
        /// The brand swap runs on every read, after the lookup, so the translated text always
        /// carries the current brand's name. Replace is ordinal and case-sensitive, and it swaps
        /// every exact "Dorlavex" in the translation. A translation that spells the name with
        /// different casing or inflection keeps the default name. If brand.Core.Name is "Dorlavex",
        /// the text comes back unchanged.
        /// </summary>
        public static string IfYouDoNotKnowWhatYourUsernameIs_ { get { return resourceManager.GetString("IfYouDoNotKnowWhatYourUsernameIs_").Replace("Dorlavex", brand.Core.Name); } }

        /// <summary>
        /// No brand substitution runs here, unlike the property just above. Any product name stored
        /// in this entry is shown as written, whatever brand.Core.Name holds.
        /// </summary>
        public static string IfYouDoNotReceiveTheEmailCheckYourSpamFolderOrContactYourAdministratorAsThereMightBeAnIssueWithYourAccountOrRegisteredEmailAddress { get { return resourceManager.GetString("IfYouDoNotReceiveTheEmailCheckYourSpamFolderOrContactYourAdministratorAsThereMightBeAnIssueWithYourAccountOrRegisteredEmailAddress"); } }

        /// <summary>
        /// The getters have no side effects beyond the lookup, so reading any property repeatedly,
        /// or from several threads, just repeats the GetString call.
        /// </summary>
        public static string IfYouHaveAnIssue { get { return resourceManager.GetString("IfYouHaveAnIssue"); } }

        public static string IfYouWishToAccessUseForgottenPassword { get { return resourceManager.GetString("IfYouWishToAccessUseForgottenPassword"); } }

        public static string Ignore { get { return resourceManager.GetString("Ignore"); } }

        public static string IHaveANewFile { get { return resourceManager.GetString("IHaveANewFile"); } }

        public static string IISIdentity { get { return resourceManager.GetString("IISIdentity"); } }

        public static string Image { get { return resourceManager.GetString("Image"); } }

        public static string ImageTooLarge { get { return resourceManager.GetString("ImageTooLarge"); } }

        public static string ImHappyToBeContactedToProvideFeedbackOnNewAndUpcomingFeatures { get { return resourceManager.GetString("ImHappyToBeContactedToProvideFeedbackOnNewAndUpcomingFeatures"); } }

        /// <summary>
        /// Import and the Import… properties that follow are independent entries. Translating one
        /// does not change the others, even where their wording overlaps.
        /// </summary>
        public static string Import { get { return resourceManager.GetString("Import"); } }

        public static string ImportMoments { get { return resourceManager.GetString("ImportMoments"); } }

        public static string ImportParameters { get { return resourceManager.GetString("ImportParameters"); } }

        public static string ImportUsers { get { return resourceManager.GetString("ImportUsers"); } }

        public static string Inactive { get { return resourceManager.GetString("Inactive"); } }

        public static string Include { get { return resourceManager.GetString("Include"); } }

        public static string IncludeAccountCodes { get { return resourceManager.GetString("IncludeAccountCodes"); } }

        public static string IncludeAsProperty { get { return resourceManager.GetString("IncludeAsProperty"); } }

        public static string IncludeAsPropertyTypeCode { get { return resourceManager.GetString("IncludeAsPropertyTypeCode"); } }

        public static string IncludeAsPropertyTypeCodeAndFirstProperty { get { return resourceManager.GetString("IncludeAsPropertyTypeCodeAndFirstProperty"); } }

        public static string IncludeAsPropertyTypeFirstProperty { get { return resourceManager.GetString("IncludeAsPropertyTypeFirstProperty"); } }

        public static string IncludeChildActivities { get { return resourceManager.GetString("IncludeChildActivities"); } }

        public static string IncludeDataConversionWarnings { get { return resourceManager.GetString("IncludeDataConversionWarnings"); } }

        /// <summary>
        /// The property name is the only link between code and text. A key that no property reads
        /// is not checked by anything in this class.
        /// </summary>
        public static string IncludeInGlobalPeriod { get { return resourceManager.GetString("IncludeInGlobalPeriod"); } }

        public static string IncludeOtherValuesAsMarkers { get { return resourceManager.GetString("IncludeOtherValuesAsMarkers"); } }

        public static string IncludePeriods { get { return resourceManager.GetString("IncludePeriods"); } }

        public static string IncludeQuery { get { return resourceManager.GetString("IncludeQuery"); } }

        public static string IncludeQueryDetails { get { return resourceManager.GetString("IncludeQueryDetails"); } }

        public static string IncludeWeekends { get { return resourceManager.GetString("IncludeWeekends"); } }

        /// <summary>
        /// Including and Including_ differ only by the trailing underscore, and the underscore is
        /// part of the key. They are two separate entries, and each must exist on its own.
        /// </summary>
        public static string Including { get { return resourceManager.GetString("Including"); } }

        public static string IncludingAllDataMayAffectPerformance { get { return resourceManager.GetString("IncludingAllDataMayAffectPerformance"); } }

        public static string Including_ { get { return resourceManager.GetString("Including_"); } }

        public static string InclusionsCannotBeAddedUntilRebateIsSaved { get { return resourceManager.GetString("InclusionsCannotBeAddedUntilRebateIsSaved"); } }

        public static string InclusionsCannotBeModifiedUntilRebateIsSaved { get { return resourceManager.GetString("InclusionsCannotBeModifiedUntilRebateIsSaved"); } }

        /// <summary>
        /// The text is returned as stored. Any column count a message needs is not inserted by this
        /// getter.
        /// </summary>
        public static string IncorrectNumberOfColumnsSupplied { get { return resourceManager.GetString("IncorrectNumberOfColumnsSupplied"); } }

        /// <summary>
        /// All-capitals keys are looked up the same way as mixed-case ones. The literal's casing is
        /// used exactly as written.
        /// </summary>
        public static string INCORRECT_OR_MISSING_BRACKET_DEFINITION { get { return resourceManager.GetString("INCORRECT_OR_MISSING_BRACKET_DEFINITION"); } }

        public static string Increase { get { return resourceManager.GetString("Increase"); } }

        public static string Increment { get { return resourceManager.GetString("Increment"); } }

        public static string Incremental { get { return resourceManager.GetString("Incremental"); } }

        public static string IncrementalKeyColumns { get { return resourceManager.GetString("IncrementalKeyColumns"); } }

        public static string IncrementalProcess { get { return resourceManager.GetString("IncrementalProcess"); } }

        public static string IncrementMonths { get { return resourceManager.GetString("IncrementMonths"); } }

        public static string Indefinitely { get { return resourceManager.GetString("Indefinitely"); } }

        public static string Indexing { get { return resourceManager.GetString("Indexing"); } }

        public static string Individually { get { return resourceManager.GetString("Individually"); } }

        public static string Information { get { return resourceManager.GetString("Information"); } }

        public static string InformationYouEnterHereDoesNotAlterRebateCalculations { get { return resourceManager.GetString("InformationYouEnterHereDoesNotAlterRebateCalculations"); } }

        public static string InnerException { get { return resourceManager.GetString("InnerException"); } }

        public static string Inputs { get { return resourceManager.GetString("Inputs"); } }

        public static string InsertTimestamp { get { return resourceManager.GetString("InsertTimestamp"); } }

        public static string Install { get { return resourceManager.GetString("Install"); } }

        /// <summary>
        /// The returned text carries no licence numbers; the getter supplies no arguments. Anything
        /// in the entry that looks like a slot for a value stays as stored.
        /// </summary>
        public static string InsufficientFullLicenceCount_AlreadyInUse { get { return resourceManager.GetString("InsufficientFullLicenceCount_AlreadyInUse"); } }

        public static string InsufficientPrivileges { get { return resourceManager.GetString("InsufficientPrivileges"); } }

        public static string InsufficientPrivileges_CloneUser { get { return resourceManager.GetString("InsufficientPrivileges_CloneUser"); } }

        public static string InsufficientViewerLicenceCount_AlreadyInUse { get { return resourceManager.GetString("InsufficientViewerLicenceCount_AlreadyInUse"); } }

        public static string INSUFFICIENT_LICENCE_COUNT { get { return resourceManager.GetString("INSUFFICIENT_LICENCE_COUNT"); } }

        public static string Integer { get { return resourceManager.GetString("Integer"); } }

        public static string Internal { get { return resourceManager.GetString("Internal"); } }

        public static string InternallyManaged { get { return resourceManager.GetString("InternallyManaged"); } }

        public static string InternallyManagedSourcesCannotBeModifiedExternally { get { return resourceManager.GetString("InternallyManagedSourcesCannotBeModifiedExternally"); } }

        public static string INTERNAL_SERVER_ERROR { get { return resourceManager.GetString("INTERNAL_SERVER_ERROR"); } }

        /// <summary>
        /// The header is returned without the brand swap that its companion message gets just
        /// below. A product name written into the header entry is therefore shown unchanged.
        /// </summary>
        public static string InternetExplorerUnsupported_Header { get { return resourceManager.GetString("InternetExplorerUnsupported_Header"); } }

        /// <summary>
        /// GetString runs first and Replace second, so the swap applies to the translated text of
        /// whichever culture was resolved. For example, with brand.Core.Name "Zeta" and a stored
        /// entry "Use Dorlavex or Dorlavex Lite", the result is "Use Zeta or Zeta Lite". If
        /// GetString returns null, the Replace call throws NullReferenceException instead of
        /// returning null the way the plain properties do.
        /// </summary>
        public static string InternetExplorerUnsupported_Message { get { return resourceManager.GetString("InternetExplorerUnsupported_Message").Replace("Dorlavex", brand.Core.Name); } }

        public static string InTheirCurrentState { get { return resourceManager.GetString("InTheirCurrentState"); } }

        public static string Invalid { get { return resourceManager.GetString("Invalid"); } }

        public static string InvalidCalculationDate { get { return resourceManager.GetString("InvalidCalculationDate"); } }

        public static string InvalidCharacters_ { get { return resourceManager.GetString("InvalidCharacters_"); } }

        public static string InvalidDesign { get { return resourceManager.GetString("InvalidDesign"); } }

        public static string InvalidFileFormatOnlyTXTAndCSVCanBeUploaded { get { return resourceManager.GetString("InvalidFileFormatOnlyTXTAndCSVCanBeUploaded"); } }

        public static string InvalidFileFormatOnlyTXTCSVPSVCanBeUploaded { get { return resourceManager.GetString("InvalidFileFormatOnlyTXTCSVPSVCanBeUploaded"); } }

        public static string InvalidFileSize { get { return resourceManager.GetString("InvalidFileSize"); } }

        public static string InvalidFileType { get { return resourceManager.GetString("InvalidFileType"); } }

        public static string InvalidFilter { get { return resourceManager.GetString("InvalidFilter"); } }

        /// <summary>
        /// The suffix is part of the key and is used as it stands. The property is read like every
        /// other entry.
        /// </summary>
        public static string InvalidInput_CF { get { return resourceManager.GetString("InvalidInput_CF"); } }

        public static string InvalidMapping { get { return resourceManager.GetString("InvalidMapping"); } }

        public static string InvalidParameters { get { return resourceManager.GetString("InvalidParameters"); } }

        public static string InvalidPasswordsAreDisplayedInRedIfYouContinueTheseUsersWillNeedTheirPasswordsResetBeforeTheyCanSignIn { get { return resourceManager.GetString("InvalidPasswordsAreDisplayedInRedIfYouContinueTheseUsersWillNeedTheirPasswordsResetBeforeTheyCanSignIn"); } }

        public static string InvalidQuery { get { return resourceManager.GetString("InvalidQuery"); } }

        public static string InvalidSelection { get { return resourceManager.GetString("InvalidSelection"); } }

        public static string InvalidType { get { return resourceManager.GetString("InvalidType"); } }

        public static string InvalidURL { get { return resourceManager.GetString("InvalidURL"); } }

        public static string InvalidUserID { get { return resourceManager.GetString("InvalidUserID"); } }

        public static string InvalidX509Certificate { get { return resourceManager.GetString("InvalidX509Certificate"); } }

        /// <summary>
        /// The INVALID_… keys form a separate set from the Invalid… keys just above. Lookups are by
        /// exact name, so an entry under one spelling does not serve the other.
        /// </summary>
        public static string INVALID_CALCULATION_DATES { get { return resourceManager.GetString("INVALID_CALCULATION_DATES"); } }

        public static string INVALID_CUSTOM_AND_TARGET_PROPERTY_VALUES { get { return resourceManager.GetString("INVALID_CUSTOM_AND_TARGET_PROPERTY_VALUES"); } }

        public static string INVALID_EMAIL { get { return resourceManager.GetString("INVALID_EMAIL"); } }

        public static string INVALID_ENTITY_TYPE { get { return resourceManager.GetString("INVALID_ENTITY_TYPE"); } }

        public static string INVALID_INCREMENTAL_COLUMN { get { return resourceManager.GetString("INVALID_INCREMENTAL_COLUMN"); } }

        public static string INVALID_LICENCE_KEY { get { return resourceManager.GetString("INVALID_LICENCE_KEY"); } }

        public static string INVALID_NAME { get { return resourceManager.GetString("INVALID_NAME"); } }

        public static string INVALID_USERNAME_PASSWORD { get { return resourceManager.GetString("INVALID_USERNAME_PASSWORD"); } }

        public static string INVALID_VALUE { get { return resourceManager.GetString("INVALID_VALUE"); } }

        public static string Inverse { get { return resourceManager.GetString("Inverse"); } }

        public static string InverseSelections { get { return resourceManager.GetString("InverseSelections"); } }

        public static string Invisible { get { return resourceManager.GetString("Invisible"); } }

        /// <summary>
        /// Invisible_Default_ carries underscores at both places in its key. The literal must keep
        /// them for the lookup to find the entry.
        /// </summary>
        public static string Invisible_Default_ { get { return resourceManager.GetString("Invisible_Default_"); } }

        public static string IsA { get { return resourceManager.GetString("IsA"); } }

        /// <summary>
        /// The _Q suffix marks a separate key. The property neither adds nor removes any
        /// punctuation from the stored text.
        /// </summary>
        public static string IsActive_Q { get { return resourceManager.GetString("IsActive_Q"); } }

        public static string IsAdministrator { get { return resourceManager.GetString("IsAdministrator"); } }

        public static string IsAppended { get { return resourceManager.GetString("IsAppended"); } }

        public static string IsAppendedToMainForm_Q { get { return resourceManager.GetString("IsAppendedToMainForm_Q"); } }

        public static string IsAvailable { get { return resourceManager.GetString("IsAvailable"); } }

        public static string IsBalance { get { return resourceManager.GetString("IsBalance"); } }

        public static string IsBudget { get { return resourceManager.GetString("IsBudget"); } }

        public static string IsDefault { get { return resourceManager.GetString("IsDefault"); } }

        public static string IsDesigned { get { return resourceManager.GetString("IsDesigned"); } }

        public static string IsEditable { get { return resourceManager.GetString("IsEditable"); } }

        public static string IsEnabled { get { return resourceManager.GetString("IsEnabled"); } }

        public static string IsFalse { get { return resourceManager.GetString("IsFalse"); } }

        /// <summary>
        /// IsFalse and IsFalse_CAPS are separate entries. No case conversion happens in code, so
        /// the capitalisation the user sees comes entirely from each entry's stored text.
        /// </summary>
        public static string IsFalse_CAPS { get { return resourceManager.GetString("IsFalse_CAPS"); } }

        public static string IsFilterable { get { return resourceManager.GetString("IsFilterable"); } }

        public static string IsInProgress { get { return resourceManager.GetString("IsInProgress"); } }

        public static string IsLocked { get { return resourceManager.GetString("IsLocked"); } }

        public static string IsMailAddress_Q { get { return resourceManager.GetString("IsMailAddress_Q"); } }

        public static string IsOneOf { get { return resourceManager.GetString("IsOneOf"); } }

        public static string IsOneToMany { get { return resourceManager.GetString("IsOneToMany"); } }

        /// <summary>
        /// The whole compound name, suffixes included, is the key. A missing entry under this exact
        /// name yields null rather than falling back to IsOneToMany.
        /// </summary>
        public static string IsOneToMany_Q_Tabular_ { get { return resourceManager.GetString("IsOneToMany_Q_Tabular_"); } }

        public static string IsOwner { get { return resourceManager.GetString("IsOwner"); } }

        public static string IsPrimary { get { return resourceManager.GetString("IsPrimary"); } }

        public static string IsRequired { get { return resourceManager.GetString("IsRequired"); } }

        public static string IsRequired_Q { get { return resourceManager.GetString("IsRequired_Q"); } }

        public static string IsSplitView_Q { get { return resourceManager.GetString("IsSplitView_Q"); } }

        public static string IsSQLLookup_Q { get { return resourceManager.GetString("IsSQLLookup_Q"); } }

        public static string IsSubscribed { get { return resourceManager.GetString("IsSubscribed"); } }

        public static string IsSuspended { get { return resourceManager.GetString("IsSuspended"); } }

        public static string IsSyncPeriodType { get { return resourceManager.GetString("IsSyncPeriodType"); } }

        public static string IsSystemProfileQ { get { return resourceManager.GetString("IsSystemProfileQ"); } }

        public static string IsTemplate { get { return resourceManager.GetString("IsTemplate"); } }

        public static string IsTrue { get { return resourceManager.GetString("IsTrue"); } }

        /// <summary>
        /// Like the IsFalse pair, IsTrue_CAPS owes its casing to its own resource entry and not to
        /// any transformation of IsTrue.
        /// </summary>
        public static string IsTrue_CAPS { get { return resourceManager.GetString("IsTrue_CAPS"); } }

        public static string IsUndefined { get { return resourceManager.GetString("IsUndefined"); } }

        public static string IsView_Q { get { return resourceManager.GetString("IsView_Q"); } }

        public static string IsVisible { get { return resourceManager.GetString("IsVisible"); } }

        public static string IsVisible_Q { get { return resourceManager.GetString("IsVisible_Q"); } }

        public static string Item { get { return resourceManager.GetString("Item"); } }

        public static string ItemName { get { return resourceManager.GetString("ItemName"); } }

        public static string ItemProcessingSteps { get { return resourceManager.GetString("ItemProcessingSteps"); } }

        public static string Items { get { return resourceManager.GetString("Items"); } }

        public static string ItemSessions { get { return resourceManager.GetString("ItemSessions"); } }

        public static string ItemsSelectedAbove { get { return resourceManager.GetString("ItemsSelectedAbove"); } }

        public static string ItemSuccessfullyAdded { get { return resourceManager.GetString("ItemSuccessfullyAdded"); } }

        public static string ItemSuccessfullyUpdated { get { return resourceManager.GetString("ItemSuccessfullyUpdated"); } }

        public static string ITEM_SEQUENCE_ORDERING_IS_INVALID { get { return resourceManager.GetString("ITEM_SEQUENCE_ORDERING_IS_INVALID"); } }

        /// <summary>
        /// Month names and abbreviations come from these entries, not from
        /// CultureInfo.DateTimeFormat. They follow the resource culture that GetString resolves,
        /// which can differ from the culture used to format dates.
        /// </summary>
        public static string Jan { get { return resourceManager.GetString("Jan"); } }

        public static string January { get { return resourceManager.GetString("January"); } }

        public static string JavaScriptError { get { return resourceManager.GetString("JavaScriptError"); } }

        public static string JobTitle { get { return resourceManager.GetString("JobTitle"); } }

        public static string JsonConfiguration { get { return resourceManager.GetString("JsonConfiguration"); } }

        public static string Jul { get { return resourceManager.GetString("Jul"); } }

        public static string July { get { return resourceManager.GetString("July"); } }

        public static string Jun { get { return resourceManager.GetString("Jun"); } }

        public static string June { get { return resourceManager.GetString("June"); } }

        /// <summary>
        /// The entry text is fixed. No time arithmetic happens here; whatever decides when this
        /// label applies lives with its caller.
        /// </summary>
        public static string JustNow { get { return resourceManager.GetString("JustNow"); } }

        public static string KeepExisting { get { return resourceManager.GetString("KeepExisting"); } }

        public static string KeepExistingDuration { get { return resourceManager.GetString("KeepExistingDuration"); } }

        public static string KeepSolutionItems { get { return resourceManager.GetString("KeepSolutionItems"); } }

        public static string Key { get { return resourceManager.GetString("Key"); } }

        public static string KeyColumns { get { return resourceManager.GetString("KeyColumns"); } }

        public static string Keys { get { return resourceManager.GetString("Keys"); } }

        public static string Kind { get { return resourceManager.GetString("Kind"); } }

        public static string KML { get { return resourceManager.GetString("KML"); } }

        public static string LabelEachDataPoint { get { return resourceManager.GetString("LabelEachDataPoint"); } }

        /// <summary>
        /// The …Colon variants are stored separately. No code appends a colon to the plain entry
        /// above, so each variant needs its own translation.
        /// </summary>
        public static string LabelEachDataPointColon { get { return resourceManager.GetString("LabelEachDataPointColon"); } }

        public static string LabelEachPoint { get { return resourceManager.GetString("LabelEachPoint"); } }

        public static string LabelEachPointColon { get { return resourceManager.GetString("LabelEachPointColon"); } }

        public static string LabelEachSegment { get { return resourceManager.GetString("LabelEachSegment"); } }

        public static string LabelEachTotal { get { return resourceManager.GetString("LabelEachTotal"); } }

        public static string Landscape { get { return resourceManager.GetString("Landscape"); } }

        /// <summary>
        /// A member named Language would share its enclosing type's name, which C# does not allow.
        /// The trailing underscore carries over into the resource key as well.
        /// </summary>
        public static string Language_ { get { return resourceManager.GetString("Language_"); } }

        public static string Last { get { return resourceManager.GetString("Last"); } }

        public static string Last3Months { get { return resourceManager.GetString("Last3Months"); } }

        public static string LastAccessedUTC { get { return resourceManager.GetString("LastAccessedUTC"); } }

        public static string LastBuild { get { return resourceManager.GetString("LastBuild"); } }

        /// <summary>
        /// LastBuild_At_ and LastBuild are distinct keys. The property returns the stored text with
        /// no date or time filled in.
        /// </summary>
        public static string LastBuild_At_ { get { return resourceManager.GetString("LastBuild_At_"); } }

        public static string LastBuilt { get { return resourceManager.GetString("LastBuilt"); } }

        public static string LastCalculated { get { return resourceManager.GetString("LastCalculated"); } }

        public static string LastDay { get { return resourceManager.GetString("LastDay"); } }

        public static string LastDay_ { get { return resourceManager.GetString("LastDay_"); } }

        public static string LastLogin { get { return resourceManager.GetString("LastLogin"); } }

        public static string LastModified { get { return resourceManager.GetString("LastModified"); } }

        public static string LastModifiedBy { get { return resourceManager.GetString("LastModifiedBy"); } }

        public static string LastMonth { get { return resourceManager.GetString("LastMonth"); } }

        public static string LastName { get { return resourceManager.GetString("LastName"); } }

        public static string LastOpened { get { return resourceManager.GetString("LastOpened"); } }

        public static string LastPage { get { return resourceManager.GetString("LastPage"); } }

        public static string LastPeriod { get { return resourceManager.GetString("LastPeriod"); } }

        public static string LastPosted { get { return resourceManager.GetString("LastPosted"); } }

        public static string LastRequeueReason { get { return resourceManager.GetString("LastRequeueReason"); } }

        public static string LastRequeueTime { get { return resourceManager.GetString("LastRequeueTime"); } }

        public static string LastRun { get { return resourceManager.GetString("LastRun"); } }

        public static string LastSuccessfulBuildDuration { get { return resourceManager.GetString("LastSuccessfulBuildDuration"); } }

        public static string LastSuccessfulRun { get { return resourceManager.GetString("LastSuccessfulRun"); } }

        public static string LastSuccessfulSync { get { return resourceManager.GetString("LastSuccessfulSync"); } }

        public static string LastSuccessfulSyncDuration { get { return resourceManager.GetString("LastSuccessfulSyncDuration"); } }

        /// <summary>
        /// The property passes the stored text through untouched. The digit in the key is part of
        /// its name, and this getter substitutes nothing into the text.
        /// </summary>
        public static string LastSyncedAt_0 { get { return resourceManager.GetString("LastSyncedAt_0"); } }

        public static string LastUpdated { get { return resourceManager.GetString("LastUpdated"); } }

        public static string LastUpdatedColumn { get { return resourceManager.GetString("LastUpdatedColumn"); } }

        public static string LastVerified { get { return resourceManager.GetString("LastVerified"); } }

        public static string LastVerified_At_ { get { return resourceManager.GetString("LastVerified_At_"); } }

        public static string LastWeek { get { return resourceManager.GetString("LastWeek"); } }

        public static string LastYear { get { return resourceManager.GetString("LastYear"); } }

        public static string LAST_ENABLED_STATEMENT_CANNOT_BE_DELETED { get { return resourceManager.GetString("LAST_ENABLED_STATEMENT_CANNOT_BE_DELETED"); } }

        public static string Latest { get { return resourceManager.GetString("Latest"); } }

        public static string LatestLog { get { return resourceManager.GetString("LatestLog"); } }

        public static string Layout { get { return resourceManager.GetString("Layout"); } }

        /// <summary>
        /// Layout1 is its own key, distinct from Layout. The digit is part of the name and does not
        /// select a variant.
        /// </summary>
        public static string Layout1 { get { return resourceManager.GetString("Layout1"); } }

        public static string LayoutNoColon { get { return resourceManager.GetString("LayoutNoColon"); } }

        public static string Layouts { get { return resourceManager.GetString("Layouts"); } }

        public static string LayoutSavedSuccessfully { get { return resourceManager.GetString("LayoutSavedSuccessfully"); } }

        public static string LDAP { get { return resourceManager.GetString("LDAP"); } }

        public static string LDAPAuthenticated_Q { get { return resourceManager.GetString("LDAPAuthenticated_Q"); } }

        /// <summary>
        /// The getter only supplies text. It makes no connection attempt and reports nothing about
        /// connection state.
        /// </summary>
        public static string LDAPConnectionFailed { get { return resourceManager.GetString("LDAPConnectionFailed"); } }

        public static string LDAP_AUTHENTICATION_NOT_CONFIGURED { get { return resourceManager.GetString("LDAP_AUTHENTICATION_NOT_CONFIGURED"); } }

        public static string LDFDirectory { get { return resourceManager.GetString("LDFDirectory"); } }

        public static string Lead { get { return resourceManager.GetString("Lead"); } }

        public static string LeadDoesNotExist { get { return resourceManager.GetString("LeadDoesNotExist"); } }

        public static string Leads { get { return resourceManager.GetString("Leads"); } }

        public static string LearnMore { get { return resourceManager.GetString("LearnMore"); } }

        public static string Leave { get { return resourceManager.GetString("Leave"); } }

        public static string LeavePage_Q { get { return resourceManager.GetString("LeavePage_Q"); } }

        public static string LeaveUnchanged { get { return resourceManager.GetString("LeaveUnchanged"); } }

        public static string Legend { get { return resourceManager.GetString("Legend"); } }

        public static string LegendContent { get { return resourceManager.GetString("LegendContent"); } }

        public static string LegendPosition { get { return resourceManager.GetString("LegendPosition"); } }

        public static string LessThan { get { return resourceManager.GetString("LessThan"); } }

        public static string LessThanOrEqual { get { return resourceManager.GetString("LessThanOrEqual"); } }

        public static string LessThanOrEqualTo_Cap { get { return resourceManager.GetString("LessThanOrEqualTo_Cap"); } }

        /// <summary>
        /// LessThanOrEqualTo_Cap and LessThanOrEqualTo_CAPS differ only in the casing of their
        /// suffix. Telling them apart depends on the resource manager matching keys
        /// case-sensitively, which holds while its IgnoreCase stays false, the ResourceManager
        /// default.
        /// </summary>
        public static string LessThanOrEqualTo_CAPS { get { return resourceManager.GetString("LessThanOrEqualTo_CAPS"); } }

        public static string LessThan_Cap { get { return resourceManager.GetString("LessThan_Cap"); } }

        /// <summary>
        /// The same casing distinction as the pair above applies to LessThan_Cap and LessThan_CAPS.
        /// With IgnoreCase set to true, either key could resolve to the other's entry.
        /// </summary>
        public static string LessThan_CAPS { get { return resourceManager.GetString("LessThan_CAPS"); } }

        public static string Level { get { return resourceManager.GetString("Level"); } }

        public static string Levels { get { return resourceManager.GetString("Levels"); } }

        public static string LevelsColon { get { return resourceManager.GetString("LevelsColon"); } }

        public static string Licence { get { return resourceManager.GetString("Licence"); } }

        public static string LicenceCount { get { return resourceManager.GetString("LicenceCount"); } }

        /// <summary>
        /// As with every plain getter here, the message is fixed text. Counts or limits are not
        /// read or compared in this class.
        /// </summary>
        public static string LicenceCountExceeded { get { return resourceManager.GetString("LicenceCountExceeded"); } }

        public static string LicenceKeyIsInvalid { get { return resourceManager.GetString("LicenceKeyIsInvalid"); } }

        public static string LicenceUsage { get { return resourceManager.GetString("LicenceUsage"); } }

        public static string LicensedTo { get { return resourceManager.GetString("LicensedTo"); } }

        public static string Lift { get { return resourceManager.GetString("Lift"); } }

        public static string LightBlue { get { return resourceManager.GetString("LightBlue"); } }

        public static string Like { get { return resourceManager.GetString("Like"); } }

        public static string Like_CAPS { get { return resourceManager.GetString("Like_CAPS"); } }

        public static string LimitedResults { get { return resourceManager.GetString("LimitedResults"); } }

        public static string LimitedTo { get { return resourceManager.GetString("LimitedTo"); } }

        /// <summary>
        /// The X in the key is part of its name. The property supplies no number, so the entry
        /// comes back exactly as stored.
        /// </summary>
        public static string LimitedToXGeocodes { get { return resourceManager.GetString("LimitedToXGeocodes"); } }

        public static string LimitRows { get { return resourceManager.GetString("LimitRows"); } }

        public static string Line { get { return resourceManager.GetString("Line"); } }

        public static string LineAndAreaChartsDoNotSupportThisMode { get { return resourceManager.GetString("LineAndAreaChartsDoNotSupportThisMode"); } }

        public static string LineAndAreaChartsOnlySupportOneMeasureInThisMode { get { return resourceManager.GetString("LineAndAreaChartsOnlySupportOneMeasureInThisMode"); } }

        public static string Linear { get { return resourceManager.GetString("Linear"); } }

        public static string Linearly { get { return resourceManager.GetString("Linearly"); } }

        public static string LineDoesNotExist { get { return resourceManager.GetString("LineDoesNotExist"); } }

        public static string LineDoesNotExistInDashboard { get { return resourceManager.GetString("LineDoesNotExistInDashboard"); } }

        public static string Link { get { return resourceManager.GetString("Link"); } }

        public static string LinkForExternalSharing { get { return resourceManager.GetString("LinkForExternalSharing"); } }

        /// <summary>
        /// Every getter, including this one, is a static property with no parameters. Callers
        /// cannot pass a culture, so choosing a language goes through the thread's UI culture or
        /// the shared resource manager.
        /// </summary>
        public static string LinkInvalidOrExpired { get { return resourceManager.GetString("LinkInvalidOrExpired"); } }

        public static string LinksFor_ { get { return resourceManager.GetString("LinksFor_"); } }

        public static string LinkToDashboard { get { return resourceManager.GetString("LinkToDashboard"); } }

        public static string List { get { return resourceManager.GetString("List"); } }

        /// <summary>
        /// Like every property in this class, ListWidget's entry is read on each access. Adding a
        /// new entry means adding both the resource and a getter whose literal matches the resource
        /// name exactly.
        /// </summary>
        public static string ListWidget { get { return resourceManager.GetString("ListWidget"); } }
    }
}
