namespace Dorlavex.MultiLingual.LanguageResources {
    public static partial class Language {
        
        public static string Load {
            get {
                return resourceManager.GetString("Load");
            }
        }
        
        public static string Loading {
            get {
                return resourceManager.GetString("Loading");
            }
        }
        
        public static string LoadingHomepage {
            get {
                return resourceManager.GetString("LoadingHomepage");
            }
        }
        
        public static string LoadingQuery {
            get {
                return resourceManager.GetString("LoadingQuery");
            }
        }
        
        public static string LoadStrategy {
            get {
                return resourceManager.GetString("LoadStrategy");
            }
        }
        
        public static string LocalCurrencyForEachValue {
            get {
                return resourceManager.GetString("LocalCurrencyForEachValue");
            }
        }
        
        public static string Locale {
            get {
                return resourceManager.GetString("Locale");
            }
        }
        
        public static string LocalOverPlaceholder {
            get {
                return resourceManager.GetString("LocalOverPlaceholder");
            }
        }
        
        public static string Location {
            get {
                return resourceManager.GetString("Location");
            }
        }
        
        public static string LockAccount {
            get {
                return resourceManager.GetString("LockAccount");
            }
        }
        
        public static string LockedSelections {
            get {
                return resourceManager.GetString("LockedSelections");
            }
        }
        
        public static string LOCKED_SOURCE_MUST_HAVE_OWNERS {
            get {
                return resourceManager.GetString("LOCKED_SOURCE_MUST_HAVE_OWNERS");
            }
        }
        
        public static string LockSelection {
            get {
                return resourceManager.GetString("LockSelection");
            }
        }
        
        public static string LogID {
            get {
                return resourceManager.GetString("LogID");
            }
        }
        
        public static string Logs {
            get {
                return resourceManager.GetString("Logs");
            }
        }
        
        public static string LogType_Security {
            get {
                return resourceManager.GetString("LogType_Security");
            }
        }
        
        public static string LookingForExactDates {
            get {
                return resourceManager.GetString("LookingForExactDates");
            }
        }
        
        public static string Lookup {
            get {
                return resourceManager.GetString("Lookup");
            }
        }
        
        public static string Lower {
            get {
                return resourceManager.GetString("Lower");
            }
        }
        
        public static string LowerIsBetter {
            get {
                return resourceManager.GetString("LowerIsBetter");
            }
        }
        
        public static string MacEmojiShortcut {
            get {
                return resourceManager.GetString("MacEmojiShortcut");
            }
        }
        
        public static string Mail {
            get {
                return resourceManager.GetString("Mail");
            }
        }
        
        public static string MailAddress {
            get {
                return resourceManager.GetString("MailAddress");
            }
        }
        
        public static string MainMenu {
            get {
                return resourceManager.GetString("MainMenu");
            }
        }
        
        public static string MainSQL {
            get {
                return resourceManager.GetString("MainSQL");
            }
        }
        
        public static string MainXML {
            get {
                return resourceManager.GetString("MainXML");
            }
        }
        
        public static string Manage {
            get {
                return resourceManager.GetString("Manage");
            }
        }
        
        public static string ManageBudgets {
            get {
                return resourceManager.GetString("ManageBudgets");
            }
        }
        
        public static string ManageBudgetsAndForecasts {
            get {
                return resourceManager.GetString("ManageBudgetsAndForecasts");
            }
        }
        
        public static string ManageBudgetsHelpText {
            get {
                return resourceManager.GetString("ManageBudgetsHelpText");
            }
        }
        
        public static string ManageCustomStatements {
            get {
                return resourceManager.GetString("ManageCustomStatements");
            }
        }
        
        public static string ManageDashboards {
            get {
                return resourceManager.GetString("ManageDashboards");
            }
        }
        
        public static string ManageDatabases {
            get {
                return resourceManager.GetString("ManageDatabases");
            }
        }
        
        public static string ManageFavourites {
            get {
                return resourceManager.GetString("ManageFavourites");
            }
        }
        
        public static string ManagePresentations {
            get {
                return resourceManager.GetString("ManagePresentations");
            }
        }
        
        public static string ManagePrivateActions {
            get {
                return resourceManager.GetString("ManagePrivateActions");
            }
        }
        
        public static string ManageSeasonality {
            get {
                return resourceManager.GetString("ManageSeasonality");
            }
        }
        
        public static string ManageSubscription {
            get {
                return resourceManager.GetString("ManageSubscription");
            }
        }
        
        public static string ManageSubscriptions {
            get {
                return resourceManager.GetString("ManageSubscriptions");
            }
        }
        
        public static string ManageSubscription_LC {
            get {
                return resourceManager.GetString("ManageSubscription_LC");
            }
        }
        
        public static string Map {
            get {
                return resourceManager.GetString("Map");
            }
        }
        
        public static string Mapped {
            get {
                return resourceManager.GetString("Mapped");
            }
        }
        
        public static string MappedAndUnmapped {
            get {
                return resourceManager.GetString("MappedAndUnmapped");
            }
        }
        
        public static string MappedToAnotherUser {
            get {
                return resourceManager.GetString("MappedToAnotherUser");
            }
        }
        
        public static string Mapping {
            get {
                return resourceManager.GetString("Mapping");
            }
        }
        
        public static string Mappings {
            get {
                return resourceManager.GetString("Mappings");
            }
        }
        
        public static string MappingsWereProvidedWhenNotNeeded {
            get {
                return resourceManager.GetString("MappingsWereProvidedWhenNotNeeded");
            }
        }
        
        public static string Mar {
            get {
                return resourceManager.GetString("Mar");
            }
        }
        
        public static string March {
            get {
                return resourceManager.GetString("March");
            }
        }
        
        public static string MarginalEachRateApplyingOnlyToItsOwnTier {
            get {
                return resourceManager.GetString("MarginalEachRateApplyingOnlyToItsOwnTier");
            }
        }
        
        public static string Marker {
            get {
                return resourceManager.GetString("Marker");
            }
        }
        
        public static string Market {
            get {
                return resourceManager.GetString("Market");
            }
        }
        
        public static string Marketing {
            get {
                return resourceManager.GetString("Marketing");
            }
        }
        
        public static string MarketingPanelImageURL {
            get {
                return resourceManager.GetString("MarketingPanelImageURL");
            }
        }
        
        public static string MarketingPanelTargetURL {
            get {
                return resourceManager.GetString("MarketingPanelTargetURL");
            }
        }
        
        public static string MarketShare {
            get {
                return resourceManager.GetString("MarketShare");
            }
        }
        
        public static string MarketVariance {
            get {
                return resourceManager.GetString("MarketVariance");
            }
        }
        
        public static string Master_DB {
            get {
                return resourceManager.GetString("Master_DB");
            }
        }
        
        public static string MatchAll {
            get {
                return resourceManager.GetString("MatchAll");
            }
        }
        
        public static string MatchAny {
            get {
                return resourceManager.GetString("MatchAny");
            }
        }
        
        public static string MatchToday {
            get {
                return resourceManager.GetString("MatchToday");
            }
        }
        
        public static string MatchYesterday {
            get {
                return resourceManager.GetString("MatchYesterday");
            }
        }
        
        public static string MaterializationStrategy {
            get {
                return resourceManager.GetString("MaterializationStrategy");
            }
        }
        
        public static string Matrix {
            get {
                return resourceManager.GetString("Matrix");
            }
        }
        
        public static string MatrixBy_ {
            get {
                return resourceManager.GetString("MatrixBy_");
            }
        }
        
        public static string MatrixCaptions {
            get {
                return resourceManager.GetString("MatrixCaptions");
            }
        }
        
        public static string MatrixColon {
            get {
                return resourceManager.GetString("MatrixColon");
            }
        }
        
        public static string MatrixShare {
            get {
                return resourceManager.GetString("MatrixShare");
            }
        }
        
        public static string MatrixUsingSelectedDimensionItems {
            get {
                return resourceManager.GetString("MatrixUsingSelectedDimensionItems");
            }
        }
        
        public static string MatrixVariance {
            get {
                return resourceManager.GetString("MatrixVariance");
            }
        }
        
        public static string Max {
            get {
                return resourceManager.GetString("Max");
            }
        }
        
        public static string MaxDataSizeGB {
            get {
                return resourceManager.GetString("MaxDataSizeGB");
            }
        }
        
        public static string MaxDate {
            get {
                return resourceManager.GetString("MaxDate");
            }
        }
        
        public static string Maximise {
            get {
                return resourceManager.GetString("Maximise");
            }
        }
        
        public static string Maximum {
            get {
                return resourceManager.GetString("Maximum");
            }
        }
        
        public static string MaxLogSizeGB {
            get {
                return resourceManager.GetString("MaxLogSizeGB");
            }
        }
        
        public static string MaxRequests {
            get {
                return resourceManager.GetString("MaxRequests");
            }
        }
        
        public static string MaxYear {
            get {
                return resourceManager.GetString("MaxYear");
            }
        }
        
        public static string MAX_LENGTH {
            get {
                return resourceManager.GetString("MAX_LENGTH");
            }
        }
        
        public static string May {
            get {
                return resourceManager.GetString("May");
            }
        }
        
        public static string MB {
            get {
                return resourceManager.GetString("MB");
            }
        }
        
        public static string MDFDirectory {
            get {
                return resourceManager.GetString("MDFDirectory");
            }
        }
        
        public static string Measure {
            get {
                return resourceManager.GetString("Measure");
            }
        }
        
        public static string Measures {
            get {
                return resourceManager.GetString("Measures");
            }
        }
        
        public static string MeasuresFormatting {
            get {
                return resourceManager.GetString("MeasuresFormatting");
            }
        }
        
        public static string MeasureThatContainsLocalCurrency {
            get {
                return resourceManager.GetString("MeasureThatContainsLocalCurrency");
            }
        }
        
        public static string MeasureThatContainsReportingCurrency {
            get {
                return resourceManager.GetString("MeasureThatContainsReportingCurrency");
            }
        }
        
        public static string Measure_Hidden {
            get {
                return resourceManager.GetString("Measure_Hidden");
            }
        }
        
        public static string Measure_Visible {
            get {
                return resourceManager.GetString("Measure_Visible");
            }
        }
        
        public static string Median {
            get {
                return resourceManager.GetString("Median");
            }
        }
        
        public static string Meeting {
            get {
                return resourceManager.GetString("Meeting");
            }
        }
        
        public static string MeetingInviteUpdate {
            get {
                return resourceManager.GetString("MeetingInviteUpdate");
            }
        }
        
        public static string Member {
            get {
                return resourceManager.GetString("Member");
            }
        }
        
        public static string Members {
            get {
                return resourceManager.GetString("Members");
            }
        }
        
        public static string Menu {
            get {
                return resourceManager.GetString("Menu");
            }
        }
        
        public static string Message {
            get {
                return resourceManager.GetString("Message");
            }
        }
        
        public static string Metadata {
            get {
                return resourceManager.GetString("Metadata");
            }
        }
        
        public static string MiddleName {
            get {
                return resourceManager.GetString("MiddleName");
            }
        }
        
        public static string MiddleRight {
            get {
                return resourceManager.GetString("MiddleRight");
            }
        }
        
        public static string MightBeOverwrittenBySSO_ {
            get {
                return resourceManager.GetString("MightBeOverwrittenBySSO_");
            }
        }
        
        public static string Min {
            get {
                return resourceManager.GetString("Min");
            }
        }
        
        public static string MinDate {
            get {
                return resourceManager.GetString("MinDate");
            }
        }
        
        public static string Minimise {
            get {
                return resourceManager.GetString("Minimise");
            }
        }
        
        public static string MinimisedOnOpen {
            get {
                return resourceManager.GetString("MinimisedOnOpen");
            }
        }
        
        public static string Minimum {
            get {
                return resourceManager.GetString("Minimum");
            }
        }
        
        public static string MinimumConfidence {
            get {
                return resourceManager.GetString("MinimumConfidence");
            }
        }
        
        public static string MinimumLength {
            get {
                return resourceManager.GetString("MinimumLength");
            }
        }
        
        public static string MinimumLength_ {
            get {
                return resourceManager.GetString("MinimumLength_");
            }
        }
        
        public static string MinimumNumberOfNumbers {
            get {
                return resourceManager.GetString("MinimumNumberOfNumbers");
            }
        }
        
        public static string MinimumNumberOfNumbers_ {
            get {
                return resourceManager.GetString("MinimumNumberOfNumbers_");
            }
        }
        
        public static string MinimumNumberOfSpecialCharacters {
            get {
                return resourceManager.GetString("MinimumNumberOfSpecialCharacters");
            }
        }
        
        public static string MinimumNumberOfSpecialCharacters_ {
            get {
                return resourceManager.GetString("MinimumNumberOfSpecialCharacters_");
            }
        }
        
        public static string MinimumNumberOfUpperCaseLetters {
            get {
                return resourceManager.GetString("MinimumNumberOfUpperCaseLetters");
            }
        }
        
        public static string MinimumNumberOfUpperCaseLetters_ {
            get {
                return resourceManager.GetString("MinimumNumberOfUpperCaseLetters_");
            }
        }
        
        public static string MinimumSupport {
            get {
                return resourceManager.GetString("MinimumSupport");
            }
        }
        
        public static string Minute {
            get {
                return resourceManager.GetString("Minute");
            }
        }
        
        public static string Minutes {
            get {
                return resourceManager.GetString("Minutes");
            }
        }
        
        public static string MinYear {
            get {
                return resourceManager.GetString("MinYear");
            }
        }
        
        public static string Miscellaneous {
            get {
                return resourceManager.GetString("Miscellaneous");
            }
        }
        
        public static string Miss {
            get {
                return resourceManager.GetString("Miss");
            }
        }
        
        public static string Missing {
            get {
                return resourceManager.GetString("Missing");
            }
        }
        
        public static string MissingInvalidOrExpiredSecurityToken {
            get {
                return resourceManager.GetString("MissingInvalidOrExpiredSecurityToken");
            }
        }
        
        public static string MissingRequestBody {
            get {
                return resourceManager.GetString("MissingRequestBody");
            }
        }
        
        public static string Mobile {
            get {
                return resourceManager.GetString("Mobile");
            }
        }
        
        public static string MobileView {
            get {
                return resourceManager.GetString("MobileView");
            }
        }
        
        public static string Mode {
            get {
                return resourceManager.GetString("Mode");
            }
        }
        
        public static string Mode_Average {
            get {
                return resourceManager.GetString("Mode_Average");
            }
        }
        
        public static string ModifiedBy {
            get {
                return resourceManager.GetString("ModifiedBy");
            }
        }
        
        public static string ModifiedOn {
            get {
                return resourceManager.GetString("ModifiedOn");
            }
        }
        
        public static string Moment {
            get {
                return resourceManager.GetString("Moment");
            }
        }
        
        public static string MomentOverlapsWithAnotherMoment_ {
            get {
                return resourceManager.GetString("MomentOverlapsWithAnotherMoment_");
            }
        }
        
        public static string Moments {
            get {
                return resourceManager.GetString("Moments");
            }
        }
        
        public static string MomentsCannotContainPipeCharacters_ {
            get {
                return resourceManager.GetString("MomentsCannotContainPipeCharacters_");
            }
        }
        
        public static string Moment_OverlapsWithAnotherMoment_ {
            get {
                return resourceManager.GetString("Moment_OverlapsWithAnotherMoment_");
            }
        }
        
        public static string Monday {
            get {
                return resourceManager.GetString("Monday");
            }
        }
        
        public static string Month {
            get {
                return resourceManager.GetString("Month");
            }
        }
        
        public static string Monthly {
            get {
                return resourceManager.GetString("Monthly");
            }
        }
        
        public static string MonthOfCalculationDate {
            get {
                return resourceManager.GetString("MonthOfCalculationDate");
            }
        }
        
        public static string Months {
            get {
                return resourceManager.GetString("Months");
            }
        }
        
        public static string MonthToDate {
            get {
                return resourceManager.GetString("MonthToDate");
            }
        }
        
        public static string More {
            get {
                return resourceManager.GetString("More");
            }
        }
        
        public static string MoreThanOneDelimiterHasBeenUsedInTheFile {
            get {
                return resourceManager.GetString("MoreThanOneDelimiterHasBeenUsedInTheFile");
            }
        }
        
        public static string MORE_THAN_ONE_REVENUE_ROW_SPECIFIED {
            get {
                return resourceManager.GetString("MORE_THAN_ONE_REVENUE_ROW_SPECIFIED");
            }
        }
        
        public static string MostRecent {
            get {
                return resourceManager.GetString("MostRecent");
            }
        }
        
        public static string Move {
            get {
                return resourceManager.GetString("Move");
            }
        }
        
        public static string MoveLater {
            get {
                return resourceManager.GetString("MoveLater");
            }
        }
        
        public static string MoveLeft {
            get {
                return resourceManager.GetString("MoveLeft");
            }
        }
        
        public static string MoveRight {
            get {
                return resourceManager.GetString("MoveRight");
            }
        }
        
        public static string Moving {
            get {
                return resourceManager.GetString("Moving");
            }
        }
        
        public static string MovingPeriods {
            get {
                return resourceManager.GetString("MovingPeriods");
            }
        }
        
        public static string Mrs_ {
            get {
                return resourceManager.GetString("Mrs_");
            }
        }
        
        public static string Mr_ {
            get {
                return resourceManager.GetString("Mr_");
            }
        }
        
        public static string Ms_ {
            get {
                return resourceManager.GetString("Ms_");
            }
        }
        
        public static string MultiAxes {
            get {
                return resourceManager.GetString("MultiAxes");
            }
        }
        
        public static string MultipleAccountsDrivenBy {
            get {
                return resourceManager.GetString("MultipleAccountsDrivenBy");
            }
        }
        
        public static string MultipleCurrencies {
            get {
                return resourceManager.GetString("MultipleCurrencies");
            }
        }
        
        public static string MultipleRulesBasedOnADimension {
            get {
                return resourceManager.GetString("MultipleRulesBasedOnADimension");
            }
        }
        
        public static string MustBeAlphanumericWithNoSpaces {
            get {
                return resourceManager.GetString("MustBeAlphanumericWithNoSpaces");
            }
        }
        
        public static string MustBePersonalInAGroupOrSharedWithOneUser {
            get {
                return resourceManager.GetString("MustBePersonalInAGroupOrSharedWithOneUser");
            }
        }
        
        public static string MustNotBeAReservedWord {
            get {
                return resourceManager.GetString("MustNotBeAReservedWord");
            }
        }
        
        public static string MUST_BE_32_CHARACTERS_LONG {
            get {
                return resourceManager.GetString("MUST_BE_32_CHARACTERS_LONG");
            }
        }
        
        public static string MUST_BE_AFTER {
            get {
                return resourceManager.GetString("MUST_BE_AFTER");
            }
        }
        
        public static string MUST_BE_ALPHANUMERIC_WITH_NO_SPACES {
            get {
                return resourceManager.GetString("MUST_BE_ALPHANUMERIC_WITH_NO_SPACES");
            }
        }
        
        public static string MUST_BE_BETWEEN {
            get {
                return resourceManager.GetString("MUST_BE_BETWEEN");
            }
        }
        
        public static string MUST_BE_GREATER_THAN {
            get {
                return resourceManager.GetString("MUST_BE_GREATER_THAN");
            }
        }
        
        public static string MUST_BE_ONE_OF {
            get {
                return resourceManager.GetString("MUST_BE_ONE_OF");
            }
        }
        
        public static string MUST_NOT_BE_NEGATIVE {
            get {
                return resourceManager.GetString("MUST_NOT_BE_NEGATIVE");
            }
        }
        
        public static string MyActivityAndMeetingInvitations {
            get {
                return resourceManager.GetString("MyActivityAndMeetingInvitations");
            }
        }
        
        public static string MyAgenda {
            get {
                return resourceManager.GetString("MyAgenda");
            }
        }
        
        public static string MyAgendaAt {
            get {
                return resourceManager.GetString("MyAgendaAt");
            }
        }
        
        public static string MyAgenda_LC {
            get {
                return resourceManager.GetString("MyAgenda_LC");
            }
        }
        
        public static string MySection {
            get {
                return resourceManager.GetString("MySection");
            }
        }
        
        public static string Name {
            get {
                return resourceManager.GetString("Name");
            }
        }
        
        public static string NameAndScope {
            get {
                return resourceManager.GetString("NameAndScope");
            }
        }
        
        public static string NameCannotBeBlank {
            get {
                return resourceManager.GetString("NameCannotBeBlank");
            }
        }
        
        public static string NameCannotContainAPipe {
            get {
                return resourceManager.GetString("NameCannotContainAPipe");
            }
        }
        
        public static string NameCannotContainASingleQuote {
            get {
                return resourceManager.GetString("NameCannotContainASingleQuote");
            }
        }
        
        public static string NameIsRequired {
            get {
                return resourceManager.GetString("NameIsRequired");
            }
        }
        
        public static string NameIsUsedByAnotherDefinedPeriod {
            get {
                return resourceManager.GetString("NameIsUsedByAnotherDefinedPeriod");
            }
        }
        
        public static string NameMustBeAlphanumericWithNoSpaces {
            get {
                return resourceManager.GetString("NameMustBeAlphanumericWithNoSpaces");
            }
        }
        
        public static string NameMustBeUnique {
            get {
                return resourceManager.GetString("NameMustBeUnique");
            }
        }
        
        public static string NameMustBeUniqueInEachGroup {
            get {
                return resourceManager.GetString("NameMustBeUniqueInEachGroup");
            }
        }
        
        public static string NameMustBeUniqueInPersonalDashboards {
            get {
                return resourceManager.GetString("NameMustBeUniqueInPersonalDashboards");
            }
        }
        
        public static string NameMustBeUniqueInPersonalFavourites {
            get {
                return resourceManager.GetString("NameMustBeUniqueInPersonalFavourites");
            }
        }
        
        public static string NameMustBeUnique_ {
            get {
                return resourceManager.GetString("NameMustBeUnique_");
            }
        }
        
        public static string NameNotUnique {
            get {
                return resourceManager.GetString("NameNotUnique");
            }
        }
        
        public static string NameThisChart {
            get {
                return resourceManager.GetString("NameThisChart");
            }
        }
        
        public static string NAME_FIELD_MUST_BE_MAPPED {
            get {
                return resourceManager.GetString("NAME_FIELD_MUST_BE_MAPPED");
            }
        }
        
        public static string NavigateTo {
            get {
                return resourceManager.GetString("NavigateTo");
            }
        }
        
        public static string NearMissAnalysis {
            get {
                return resourceManager.GetString("NearMissAnalysis");
            }
        }
        
        public static string NeedToRefreshData {
            get {
                return resourceManager.GetString("NeedToRefreshData");
            }
        }
        
        public static string Nest {
            get {
                return resourceManager.GetString("Nest");
            }
        }
        
        public static string NestedGrid_CollapseLevel {
            get {
                return resourceManager.GetString("NestedGrid_CollapseLevel");
            }
        }
        
        public static string NestedGrid_ExpandLevel {
            get {
                return resourceManager.GetString("NestedGrid_ExpandLevel");
            }
        }
        
        public static string NestedTable {
            get {
                return resourceManager.GetString("NestedTable");
            }
        }
        
        public static string Never {
            get {
                return resourceManager.GetString("Never");
            }
        }
        
        public static string NeverSynced {
            get {
                return resourceManager.GetString("NeverSynced");
            }
        }
        
        public static string New {
            get {
                return resourceManager.GetString("New");
            }
        }
        
        public static string NewAccount {
            get {
                return resourceManager.GetString("NewAccount");
            }
        }
        
        public static string NewCalendar {
            get {
                return resourceManager.GetString("NewCalendar");
            }
        }
        
        public static string NewCampaign {
            get {
                return resourceManager.GetString("NewCampaign");
            }
        }
        
        public static string NewColumn {
            get {
                return resourceManager.GetString("NewColumn");
            }
        }
        
        public static string NewComment {
            get {
                return resourceManager.GetString("NewComment");
            }
        }
        
        public static string NewContact {
            get {
                return resourceManager.GetString("NewContact");
            }
        }
        
        public static string NewCustomAction {
            get {
                return resourceManager.GetString("NewCustomAction");
            }
        }
        
        public static string NewCustomisation {
            get {
                return resourceManager.GetString("NewCustomisation");
            }
        }
        
        public static string NewCustomTable {
            get {
                return resourceManager.GetString("NewCustomTable");
            }
        }
        
        public static string NewDashboard {
            get {
                return resourceManager.GetString("NewDashboard");
            }
        }
        
        public static string NewDashboardName {
            get {
                return resourceManager.GetString("NewDashboardName");
            }
        }
        
        public static string NewDashboard_LC {
            get {
                return resourceManager.GetString("NewDashboard_LC");
            }
        }
        
        public static string NewDatabase {
            get {
                return resourceManager.GetString("NewDatabase");
            }
        }
        
        public static string NewDatabase_LC {
            get {
                return resourceManager.GetString("NewDatabase_LC");
            }
        }
        
        public static string NewExcel {
            get {
                return resourceManager.GetString("NewExcel");
            }
        }
        
        public static string NewExperience {
            get {
                return resourceManager.GetString("NewExperience");
            }
        }
        
        public static string NewFileXUploaded {
            get {
                return resourceManager.GetString("NewFileXUploaded");
            }
        }
        
        public static string NewFinancialDatabase_LC {
            get {
                return resourceManager.GetString("NewFinancialDatabase_LC");
            }
        }
        
        public static string NewGrouping {
            get {
                return resourceManager.GetString("NewGrouping");
            }
        }
        
        public static string NewHome {
            get {
                return resourceManager.GetString("NewHome");
            }
        }
        
        public static string NewItem {
            get {
                return resourceManager.GetString("NewItem");
            }
        }
        
        public static string NewLayout {
            get {
                return resourceManager.GetString("NewLayout");
            }
        }
        
        public static string NewLead {
            get {
                return resourceManager.GetString("NewLead");
            }
        }
        
        public static string NewLine {
            get {
                return resourceManager.GetString("NewLine");
            }
        }
        
        public static string NewLineName {
            get {
                return resourceManager.GetString("NewLineName");
            }
        }
        
        public static string NewMomentsHaveBeenAdded {
            get {
                return resourceManager.GetString("NewMomentsHaveBeenAdded");
            }
        }
        
        public static string NewNavigation {
            get {
                return resourceManager.GetString("NewNavigation");
            }
        }
        
        public static string NewParameter {
            get {
                return resourceManager.GetString("NewParameter");
            }
        }
        
        public static string NewPassword {
            get {
                return resourceManager.GetString("NewPassword");
            }
        }
        
        public static string NewPasswordIsRequired {
            get {
                return resourceManager.GetString("NewPasswordIsRequired");
            }
        }
        
        public static string NewPersonalAppointment {
            get {
                return resourceManager.GetString("NewPersonalAppointment");
            }
        }
        
        public static string NewDorlavexConnect {
            get {
                return resourceManager.GetString("NewDorlavexConnect");
            }
        }
        
        public static string NewPostSyncAction {
            get {
                return resourceManager.GetString("NewPostSyncAction");
            }
        }
        
        public static string NewPostSyncScript {
            get {
                return resourceManager.GetString("NewPostSyncScript");
            }
        }
        
        public static string NewPresentation {
            get {
                return resourceManager.GetString("NewPresentation");
            }
        }
        
        public static string NewPresentationName {
            get {
                return resourceManager.GetString("NewPresentationName");
            }
        }
        
        public static string NewProfile {
            get {
                return resourceManager.GetString("NewProfile");
            }
        }
        
        public static string NewProject {
            get {
                return resourceManager.GetString("NewProject");
            }
        }
        
        public static string NewProjectEllipsis {
            get {
                return resourceManager.GetString("NewProjectEllipsis");
            }
        }
        
        public static string NewProjectName {
            get {
                return resourceManager.GetString("NewProjectName");
            }
        }
        
        public static string NewProjectNoDatabases {
            get {
                return resourceManager.GetString("NewProjectNoDatabases");
            }
        }
        
        public static string NewProjectNoDatabasesMessage {
            get {
                return resourceManager.GetString("NewProjectNoDatabasesMessage");
            }
        }
        
        public static string NewRebateRule {
            get {
                return resourceManager.GetString("NewRebateRule");
            }
        }
        
        public static string NewRebuildKickedOffEstimatedFinishInXMinutesFromNow {
            get {
                return resourceManager.GetString("NewRebuildKickedOffEstimatedFinishInXMinutesFromNow");
            }
        }
        
        public static string NewSeasonalCalendar {
            get {
                return resourceManager.GetString("NewSeasonalCalendar");
            }
        }
        
        public static string NewStatementName {
            get {
                return resourceManager.GetString("NewStatementName");
            }
        }
        
        public static string NewStream {
            get {
                return resourceManager.GetString("NewStream");
            }
        }
        
        public static string NewStream_ {
            get {
                return resourceManager.GetString("NewStream_");
            }
        }
        
        public static string NewTeam {
            get {
                return resourceManager.GetString("NewTeam");
            }
        }
        
        public static string NewUser {
            get {
                return resourceManager.GetString("NewUser");
            }
        }
        
        public static string NewView {
            get {
                return resourceManager.GetString("NewView");
            }
        }
        
        public static string Next {
            get {
                return resourceManager.GetString("Next");
            }
        }
        
        public static string NextBuild {
            get {
                return resourceManager.GetString("NextBuild");
            }
        }
        
        public static string NextFileToUpload {
            get {
                return resourceManager.GetString("NextFileToUpload");
            }
        }
        
        public static string NextMonth {
            get {
                return resourceManager.GetString("NextMonth");
            }
        }
        
        public static string NextPage {
            get {
                return resourceManager.GetString("NextPage");
            }
        }
        
        public static string NextPeriod {
            get {
                return resourceManager.GetString("NextPeriod");
            }
        }
        
        public static string NextRun {
            get {
                return resourceManager.GetString("NextRun");
            }
        }
        
        public static string NextWeek {
            get {
                return resourceManager.GetString("NextWeek");
            }
        }
        
        public static string NextYear {
            get {
                return resourceManager.GetString("NextYear");
            }
        }
        
        public static string NFilters {
            get {
                return resourceManager.GetString("NFilters");
            }
        }
        
        public static string No {
            get {
                return resourceManager.GetString("No");
            }
        }
        
        public static string NoAccess {
            get {
                return resourceManager.GetString("NoAccess");
            }
        }
        
        public static string NoActiveStreamsAvailable {
            get {
                return resourceManager.GetString("NoActiveStreamsAvailable");
            }
        }
        
        public static string NoActivitiesToDisplay {
            get {
                return resourceManager.GetString("NoActivitiesToDisplay");
            }
        }
        
        public static string NoActivity {
            get {
                return resourceManager.GetString("NoActivity");
            }
        }
        
        public static string NoActivityTypeProvided {
            get {
                return resourceManager.GetString("NoActivityTypeProvided");
            }
        }
        
        public static string NoAnalysesToView {
            get {
                return resourceManager.GetString("NoAnalysesToView");
            }
        }
        
        public static string NoApplicableDefinedPeriodFoundForThisDatabase {
            get {
                return resourceManager.GetString("NoApplicableDefinedPeriodFoundForThisDatabase");
            }
        }
        
        public static string NoChange {
            get {
                return resourceManager.GetString("NoChange");
            }
        }
        
        public static string NoChangesMadeToDatabaseDesign {
            get {
                return resourceManager.GetString("NoChangesMadeToDatabaseDesign");
            }
        }
        
        public static string NoChangesToSave {
            get {
                return resourceManager.GetString("NoChangesToSave");
            }
        }
        
        public static string NoChangesYet {
            get {
                return resourceManager.GetString("NoChangesYet");
            }
        }
        
        public static string NoCommentProvided {
            get {
                return resourceManager.GetString("NoCommentProvided");
            }
        }
        
        public static string NoContactIDProvided {
            get {
                return resourceManager.GetString("NoContactIDProvided");
            }
        }
        
        public static string NoCurrentRunInProgress {
            get {
                return resourceManager.GetString("NoCurrentRunInProgress");
            }
        }
        
        public static string NoDashboards {
            get {
                return resourceManager.GetString("NoDashboards");
            }
        }
        
        public static string NoDatabaseSelected {
            get {
                return resourceManager.GetString("NoDatabaseSelected");
            }
        }
        
        public static string NoDefaultPeriodFound {
            get {
                return resourceManager.GetString("NoDefaultPeriodFound");
            }
        }
        
        public static string NoDefaultPeriodSet {
            get {
                return resourceManager.GetString("NoDefaultPeriodSet");
            }
        }
        
        public static string NoDescription {
            get {
                return resourceManager.GetString("NoDescription");
            }
        }
        
        public static string NoDifferences {
            get {
                return resourceManager.GetString("NoDifferences");
            }
        }
        
        public static string NoExportOptionsError {
            get {
                return resourceManager.GetString("NoExportOptionsError");
            }
        }
        
        public static string NoFavourites {
            get {
                return resourceManager.GetString("NoFavourites");
            }
        }
        
        public static string NoFileChosen {
            get {
                return resourceManager.GetString("NoFileChosen");
            }
        }
        
        public static string NoFilter {
            get {
                return resourceManager.GetString("NoFilter");
            }
        }
        
        public static string NoFolder {
            get {
                return resourceManager.GetString("NoFolder");
            }
        }
        
        public static string NoFolders {
            get {
                return resourceManager.GetString("NoFolders");
            }
        }
        
        public static string NoIDsPassedToController {
            get {
                return resourceManager.GetString("NoIDsPassedToController");
            }
        }
        
        public static string NoLicencesRemaining {
            get {
                return resourceManager.GetString("NoLicencesRemaining");
            }
        }
    }
}
