/*
 * Holds the names, row labels, function keywords, sort orders and validation message keys for the
 * four financial statements: profit and loss, balance sheet, cash flow and trial balance. Two
 * lookup methods translate between statement names and finance mode names, and the nested classes
 * group each statement's row sets. Several collections are shared static instances, and some
 * summary sets are the same object as their derived set, so a change to one shows through the
 * other. The dictionaries and sets use default, case-sensitive string comparison.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Constants
{
	public static class FinancialStatements
	{
		public const string Account = "Account";
		public const string AccountCode = "Account Code";
		public const string BalanceSheet = "Balance Sheet";
		public const string Budget = "Budget";
		/// <summary>
		/// Like CUSTOM_COLUMNS, MATRIX_TOTAL_GROUP and VarianceStreamPlaceholder, this value is
		/// wrapped in "~~", which keeps its text distinct from plain labels such as Budget or
		/// Total.
		/// </summary>
		public const string BudgetPeriodPlaceholder = "~~bPeriod~~";
		public const string CashFlow = "Cash Flow";
		public const string CUSTOM_COLUMNS = "~~Custom~~";
		public const string MATRIX_TOTAL_GROUP = "~~Total~~";
		public const string Category = "Category";
		public const string Country = "Country";
		public const string Classification = "Classification";
		public const string DaysInPeriod = "DaysInPeriod";
		/// <summary>
		/// These four are the bare function words; CustomCalculationFunctions adds "(" to each,
		/// e.g. "acc" becomes "acc(".
		/// </summary>
		public const string AverageFunction = "avg";
		public const string BalFunction = "bal";
		public const string AccFunction = "acc";
		public const string SumFunction = "stat";
		public const string FinanceBalanceSheetMode = "FinanceBalanceSheet";
		public const string FinanceCashFlowMode = "FinanceCashFlow";
		public const string FinancePAndLMode = "FinancePAndL";
		public const string FinanceTrialBalanceMode = "FinanceTrialBalance";
		public const string Income = "Income";
		public const string IsCash = "IsCash";
		public const string Operating = "Operating";
		public const string PercentageContTitle = "% Cont.";
		public const string PercentageRevTitle = "% Rev.";
		public const string ProfitAndLoss = "Profit and Loss";
		public const string RETAINED_EARNINGS_CODE_DEFAULT = "Retained Earnings";
		public const string CURRENT_YEAR_EARNINGS_DEFAULT = "Current Year Earnings";
		public const string Revenue = "Revenue";
		public const string Row_CostOfSales = "Cost of Sales";
		public const string Row_GrossProfit = "Gross Profit";
		public const string Row_NetProfit = "Net Profit";
		public const string Row_OperatingExpenses = "Operating Expenses";
		public const string Row_OperatingProfit = "Operating Profit";
		public const string Row_OtherExpense = "Other Expense";
		public const string Row_OtherRevenue = "Other Revenue";
		/// <summary>
		/// Same text as Revenue; likewise UnmappedBucket equals Suspense, so a string comparison
		/// cannot tell either pair apart.
		/// </summary>
		public const string Row_Revenue = "Revenue";
		public const string Suspense = "Suspense";
		public const string TotalColumnGroupText = "Total";
		public const string TrialBalance = "Trial Balance";
		public const string UnmappedBucket = "Suspense";
		public const string VariancePercentTitle = "Variance %";
		/// <summary>
		/// Filled with string.Format, e.g. a stream named Budget gives "~~vStream:Budget~~".
		/// </summary>
		public const string VarianceStreamPlaceholder = "~~vStream:{0}~~";
		public const string ZeroEntityCode = "###";
		/// <summary>
		/// Builds a new dictionary on each call and indexes it, so a type other than the four
		/// standard names throws KeyNotFoundException and null throws ArgumentNullException;
		/// matching is case-sensitive. Example: "Profit and Loss" returns "FinancePAndL".
		/// </summary>
		public static string GetFinanceModeFromStatementType(string type)
		{
			return new Dictionary<string, string>
			{
				{ ProfitAndLoss, FinancePAndLMode },
				{ BalanceSheet, FinanceBalanceSheetMode },
				{ CashFlow, FinanceCashFlowMode },
				{ TrialBalance, FinanceTrialBalanceMode }
			}[type];
		}

		/// <summary>
		/// Inverse of GetFinanceModeFromStatementType over the same four pairs, with the same
		/// exceptions on unknown or null input; e.g. "FinanceCashFlow" returns "Cash Flow".
		/// </summary>
		public static string GetStatementTypeFromFinanceMode(string mode)
		{
			return new Dictionary<string, string>
			{
				{ FinancePAndLMode, ProfitAndLoss },
				{ FinanceBalanceSheetMode, BalanceSheet },
				{ FinanceCashFlowMode, CashFlow },
				{ FinanceTrialBalanceMode, TrialBalance }
			}[mode];
		}

		/// <summary>
		/// Returns a fresh list on each read, so a caller may change its copy without affecting
		/// other callers; StandardStreamNames holds the same four names in the same order, but as
		/// one shared list.
		/// </summary>
		public static List<string> StandardStatements
		{
			get { return new List<string> { ProfitAndLoss, BalanceSheet, CashFlow, TrialBalance }; }
		}

		/// <summary>
		/// Also a fresh list on each read; it gathers all five CustomCalculationFunctions values,
		/// four ending in "(" plus the bare "DaysInPeriod".
		/// </summary>
		public static List<string> AllCustomCalculationFunctions
		{
			get
			{
				return new List<string>
				{
					CustomCalculationFunctions.ACCOUNT,
					CustomCalculationFunctions.BALANCE,
					CustomCalculationFunctions.DAYS_IN_PERIOD,
					CustomCalculationFunctions.STATISTICS,
					CustomCalculationFunctions.AVERAGE
				};
			}
		}

		/// <summary>
		/// One list object shared by all readers, unlike the properties above; it holds the three
		/// cash flow activity labels and "Net Profit".
		/// </summary>
		public static List<string> CashFlowRowsReverseSign = new List<string>() { CashFlowConstants.Operating, CashFlowConstants.Investing, CashFlowConstants.Financing, Row_NetProfit };

		public static List<string> StandardDimensionNames = new List<string>() { Account, Category, Classification };

		public static List<string> StandardStreamNames = new List<string>() { ProfitAndLoss, BalanceSheet, CashFlow, TrialBalance };

		/// <summary>
		/// SummaryRows is the same set object as DerivedRows, so adding to either changes both.
		/// DerivedRows must stay above it because static fields initialize in textual order, and
		/// SummaryRows would otherwise be null.
		/// </summary>
		public static class BalanceSheetConstants
		{
			/// <summary>
			///  Rows that are derived later in code and not calculated directly from GL data
			/// </summary>
			public static ISet<string> DerivedRows = new HashSet<string> { Rows.TotalAssets, Rows.TotalLiabilities, Rows.TotalLiabilitiesAndEquity };

			/// <summary>
			/// Rows that will have the negation of their value included in earnings calculations (e.g. P&L)
			/// e.g. if set to Assets then the earnings line will be Earnings = Revenue - Expenses - Assets
			/// </summary>
			public static ISet<string> SummaryRows = DerivedRows;

			/// <summary>
			/// Only the three Total rows go into DerivedRows; the current, non-current and equity
			/// rows do not.
			/// </summary>
			public static class Rows
			{
				public const string CurrentAssets = "Current Assets";
				public const string CurrentLiabilities = "Current Liabilities";
				public const string Equity = "Equity";
				public const string NonCurrentAssets = "Non-Current Assets";
				public const string NonCurrentLiabilities = "Non-Current Liabilities";
				public const string TotalAssets = "Total Assets";
				public const string TotalLiabilities = "Total Liabilities";
				public const string TotalLiabilitiesAndEquity = "Total Liabilities and Equity";
			}
		}

		/// <summary>
		/// Unlike the balance sheet and P&amp;L classes, SummaryRows here is a separate set that
		/// holds two of the three derived rows and leaves out CashAtStartOfPeriod. SortOrder mixes
		/// Row_NetProfit from the outer class with these labels and ends with a literal "Suspense",
		/// the same text as the outer Suspense constant.
		/// </summary>
		public static class CashFlowConstants
		{
			/// <summary>
			/// Same text as the outer Operating constant, so both names match the same row label.
			/// </summary>
			public const string Operating = "Operating";
			public const string Investing = "Investing";
			public const string Financing = "Financing";

			public const string TotalNetCashFromActivities = "Total net cash from activities";
			public const string CashAtStartOfPeriod = "Cash at start of period";
			public const string CashAtEndOfPeriod = "Cash at end of period";

			/// <summary>
			/// These rows are derived from other rows based on addition/subtraction, so they don't have any GL transactions attached
			/// </summary>
			public static ISet<string> DerivedRows = new HashSet<string>
			{
				TotalNetCashFromActivities,
				CashAtStartOfPeriod,
				CashAtEndOfPeriod
			};

			/// <summary>
			/// The order CashFlow rows by name should appear in internal (non-user facing) outputs (e.g. Views, Cubes, etc.).
			/// </summary>
			public static List<string> SortOrder = new List<string>
			{
					Row_NetProfit,
					Operating,
					Investing,
					Financing,
					TotalNetCashFromActivities,
					CashAtStartOfPeriod,
					CashAtEndOfPeriod,
					"Suspense"
			};

			/// <summary>
			/// These rows are derived from other rows based on calculations, so they don't have any GL transactions attached
			/// </summary>
			public static ISet<string> SummaryRows = new HashSet<string>
			{
					TotalNetCashFromActivities,
					CashAtEndOfPeriod
			};

			/// <summary>
			/// Differs from TrialBalanceConstants.ProjectStreamID, which is -2, so the two values
			/// stay distinct.
			/// </summary>
			public const int ProjectStreamID = -1;
		}

		/// <summary>
		/// DerivedRows uses the Row_ constants, while SortOrder spells its labels as literals, so
		/// renaming a Row_ constant does not update SortOrder; "Other Income" in SortOrder has no
		/// constant in this class.
		/// </summary>
		public static class PAndLConstants
		{
			public static ISet<string> DerivedRows = new HashSet<string>
			{
				Row_GrossProfit,
				Row_OperatingProfit,
				Row_NetProfit
			};

			/// <summary>
			/// The order P&L rows by name should appear in internal (non-user facing) outputs (e.g. Views, Cubes, etc.).
			/// </summary>
			public static List<string> SortOrder = new List<string>
			{
					"Revenue",
					"Cost of Sales",
					"Gross Profit",
					"Operating Expenses",
					"Operating Profit",
					"Other Income",
					"Other Revenue",
					"Other Expense",
					"Net Profit",
					"Suspense"
			};

			/// <summary>
			/// Same set object as DerivedRows, so it must stay declared after it; otherwise it
			/// would initialize to null.
			/// </summary>
			public static ISet<string> SummaryRows = DerivedRows;
		}

		/// <summary>
		/// Stored as strings, so any comparison is textual: "3110" and "03110" would not be equal.
		/// </summary>
		public static class AccountDimensionEntities
		{
			public const string CONTRIBUTIONS = "3110";
			public const string WITHDRAWALS = "3120";
			public const string RETAINED_EARNINGS = "3200";
		}

		public static class AccountMappingConstants
		{
			public const string AccountIDColumnName = "AccountId";
			public const string MappingColumnName = "Mapping";
			/// <summary>
			/// Two tildes, the same marker pair that wraps the placeholder tokens above.
			/// </summary>
			public const string PropertyColumnNamePrefix = "~~";
		}

		/// <summary>
		/// When in Transaction mode, this determines what restrictions are applied to the accounts when editing transactions
		/// </summary>
		public static class AccountRestrictions
		{
			/// <summary>
			/// This is the name in the database this setting is stored under
			/// </summary>
			public const string DatabaseSettingName = "TransactionModeAccountRestrictions";
		}

		public static class BudgetMapping
		{
			/// <summary>
			/// Both are fixed sentinel strings; a budget mapping equals one only on exact text,
			/// underscores included.
			/// </summary>
			public const string NONE_SELECTED = "_NONE__SELECTED_";
			public const string ACTUALS = "___ACTUALS___";
		}

		public static class CalculationFunctionKeywords
		{
			public const string TOTAL = "Total";

			public const string CURRENT = "CURRENT";
			public const string PREVIOUS = "PREVIOUS";
			public const string PRIOR_PREVIOUS = "PRIOR_PREVIOUS";
			/// <summary>
			/// The LASTPERIOD_ values join LASTPERIOD and another keyword with "|", e.g. LASTPERIOD
			/// and PREVIOUS give "LASTPERIOD|PREVIOUS"; they are literals, so changing a base
			/// keyword does not change them.
			/// </summary>
			public const string LASTPERIOD = "LASTPERIOD";
			public const string LASTPERIOD_CURRENT = "LASTPERIOD|CURRENT";
			public const string LASTPERIOD_PREVIOUS = "LASTPERIOD|PREVIOUS";
			public const string LASTPERIOD_PRIORPREVIOUS = "LASTPERIOD|PRIOR_PREVIOUS";
		}

		public static class CountryDimensionEntities
		{
			public const string AUS = "AUS";
			public const string UK = "UK";
			public const string USA = "USA";
		}

		/// <summary>
		///  Any calculation that does not use any values from GL will statutorily use these functions
		/// </summary>
		public static class CustomCalculationFunctions
		{
			/// <summary>
			/// Constant concatenation happens at compile time and gives "acc(", "bal(", "stat(" and
			/// "avg("; DAYS_IN_PERIOD alone has no "(" and is the bare word "DaysInPeriod".
			/// </summary>
			public const string ACCOUNT = AccFunction + "(";
			public const string BALANCE = BalFunction + "(";
			public const string DAYS_IN_PERIOD = FinancialStatements.DaysInPeriod;
			public const string STATISTICS = SumFunction + "(";
			public const string AVERAGE = AverageFunction + "(";
		}

		/// <summary>
		/// Cash flow calculations need to start with a balance of the previous period in case it's the first period of the year
		/// </summary>
		/// <example>Cash at start of year + CashFlow - Cash <= LastPeriod</example>
		public static class StatementBalanceExpressions
		{
			/// <summary>
			/// These expression names differ in text from the cash flow row labels
			/// CashAtStartOfPeriod and CashAtEndOfPeriod.
			/// </summary>
			public const string CashAtStart = "CashAtStart";
			public const string CashAtEnd = "CashAtEnd";
		}

		/// <summary>
		///  Statutory detail types for statement rows
		/// </summary>
		public static class StatementDetailTypes
		{
			/// <summary>
			/// There are five detail types, while DETAIL_TYPE_MUST_BE_CALCULATION_GROUP_OR_BALANCE
			/// names only the first three and leaves out Spacer and Heading.
			/// </summary>
			public const string Calculation = "Calculation";
			public const string Group = "Group";
			public const string Balance = "Balance";
			public const string Spacer = "Spacer";
			public const string Heading = "Heading";
		}

		public static class TrialBalanceConstants
		{
			public const int ProjectStreamID = -2;
		}

		/// <summary>
		/// Each value equals its name, except the two ending in ":{0}", which take one
		/// string.Format argument; e.g. CYCLIC_DEPENDENCY_FOUND_FOR_IDENTIFIERS with "A, B" gives
		/// "CYCLIC_DEPENDENCY_FOUND_FOR_IDENTIFIERS:A, B".
		/// </summary>
		public static class ValidationMessages
		{
			public const string AN_ERROR_OCCURRED_VALIDATING_CYCLIC_DEPENDENCIES = "AN_ERROR_OCCURRED_VALIDATING_CYCLIC_DEPENDENCIES";
			public const string AT_LEAST_ONE_ENABLED_STATEMENT_IS_REQUIRED = "AT_LEAST_ONE_ENABLED_STATEMENT_IS_REQUIRED";
			public const string AT_LEAST_ONE_GROUP_REQUIRED = "AT_LEAST_ONE_GROUP_REQUIRED";
			public const string CALCULATION_SYNTAX_IS_NOT_VALID = "CALCULATION_SYNTAX_IS_NOT_VALID";
			public const string CANNOT_DELETE_TRIAL_BALANCE_STATEMENT = "CANNOT_DELETE_TRIAL_BALANCE_STATEMENT";
			public const string CYCLIC_DEPENDENCY_FOUND_FOR_IDENTIFIERS = "CYCLIC_DEPENDENCY_FOUND_FOR_IDENTIFIERS:{0}";
			public const string DAYSINPERIOD_IS_NOT_COMPATIBLE_WITH_BALANCE_SHEET = "DAYSINPERIOD_IS_NOT_COMPATIBLE_WITH_BALANCE_SHEET:{0}";
			public const string DEFAULT_STATEMENT_CANNOT_BE_DELETED = "DEFAULT_STATEMENT_CANNOT_BE_DELETED";
			public const string DETAIL_TYPE_MUST_BE_CALCULATION_GROUP_OR_BALANCE = "DETAIL_TYPE_MUST_BE_CALCULATION_GROUP_OR_BALANCE";
			public const string EQUITY_CANNOT_BE_RENAMED_OR_DELETED = "EQUITY_CANNOT_BE_RENAMED_OR_DELETED";
			public const string EQUITY_NAME_RESERVED = "EQUITY_NAME_RESERVED";
			public const string GROUPS_CANNOT_BE_MODIFIED_FOR_A_STATEMENT_THAT_USES_AN_EXISTING_TOP_LEVEL_DIMENSION = "GROUPS_CANNOT_BE_MODIFIED_FOR_A_STATEMENT_THAT_USES_AN_EXISTING_TOP_LEVEL_DIMENSION";
			public const string LAST_ENABLED_STATEMENT_CANNOT_BE_DELETED = "LAST_ENABLED_STATEMENT_CANNOT_BE_DELETED";
			public const string MORE_THAN_ONE_REVENUE_ROW_SPECIFIED = "MORE_THAN_ONE_REVENUE_ROW_SPECIFIED";
			public const string ONE_OR_MORE_EXPRESSION_PARAMETERS_DO_NOT_EXIST = "ONE_OR_MORE_EXPRESSION_PARAMETERS_DO_NOT_EXIST";
			public const string ONLY_ONE_DEFAULT_STATEMENT_PER_STATEMENT_TYPE_CAN_EXIST_FOR_A_DATABASE = "ONLY_ONE_DEFAULT_STATEMENT_PER_STATEMENT_TYPE_CAN_EXIST_FOR_A_DATABASE";
			public const string REVENUE_ROW_NOT_SPECIFIED = "REVENUE_ROW_NOT_SPECIFIED";
			public const string STATEMENT_TOP_LEVEL_DIMENSION_CANNOT_BE_THE_SAME_AS_ANY_EXISTING_DATABASE_DIMENSION_NAME = "STATEMENT_TOP_LEVEL_DIMENSION_CANNOT_BE_THE_SAME_AS_ANY_EXISTING_DATABASE_DIMENSION_NAME";
			public const string STATEMENT_TOP_LEVEL_DIMENSION_CANNOT_BE_THE_SAME_AS_RECENTLY_DELETED_STATEMENT_TLD = "STATEMENT_TOP_LEVEL_DIMENSION_CANNOT_BE_THE_SAME_AS_RECENTLY_DELETED_STATEMENT_TLD";
			public const string STATEMENT_TYPE_MUST_BE_BALANCE_SHEET_CASH_FLOW_PROFIT_AND_LOSS_OR_TRIAL_BALANCE = "STATEMENT_TYPE_MUST_BE_BALANCE_SHEET_CASH_FLOW_PROFIT_AND_LOSS_OR_TRIAL_BALANCE";
			public const string TOP_LEVEL_DIMENSION_DOES_NOT_EXIST = "TOP_LEVEL_DIMENSION_DOES_NOT_EXIST";
			public const string TOP_LEVEL_DIMENSION_IS_NOT_A_CHILD_DIMENSION_OF_ACCOUNT = "TOP_LEVEL_DIMENSION_IS_NOT_A_CHILD_DIMENSION_OF_ACCOUNT";
			public const string TOP_LEVEL_DIMENSION_MUST_ALREADY_EXIST_IN_THE_DESIGN = "TOP_LEVEL_DIMENSION_MUST_ALREADY_EXIST_IN_THE_DESIGN";
			public const string UNEXPECTED_REVENUE_ROW = "UNEXPECTED_REVENUE_ROW";
		}
	}
}
