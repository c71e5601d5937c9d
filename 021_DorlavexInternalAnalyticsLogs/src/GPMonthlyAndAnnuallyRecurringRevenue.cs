namespace Dorlavex.InternalAnalytics.Logs
{
	public class GPMonthlyAndAnnuallyRecurringRevenue : INoOrganisationEventLog
	{
		/// <summary>
		/// This field is static and writable, so reassigning it changes the log type reported by
		/// every instance of this class.
		/// </summary>
		public static TypeEnum LogType = TypeEnum.GREATPLAINS_MONTHLY_ANNUALLY_RECURRING_REVENUE;
		public static string Source = "Great Plains";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		/// <summary>
		/// Keeps the caller's structure by reference, so later edits through its setters show up in
		/// the next PayloadToString call.
		/// </summary>
		public GPMonthlyAndAnnuallyRecurringRevenue(GPMonthlyAndAnnuallyRecurringRevenueStructure properties){LogStructure = properties;}

		/// <summary>
		/// Parameters map in declared order. Value is the eighth and Quantity the ninth, AusJun18Bs
		/// through GbpUseOfFunds run from tenth to twenty-sixth, Frequency and MaxRepeats are
		/// twenty-seventh and twenty-eighth, and DataSource is fifty-third. With this many
		/// same-typed parameters, a shifted positional argument still compiles but lands in the
		/// wrong field, so named arguments keep the mapping visible. Any parameter left out stays
		/// null.
		/// </summary>
		public GPMonthlyAndAnnuallyRecurringRevenue(string monthlyDate = null, string customer = null, string product = null, string invoiceType = null, string division = null, string transactionType = null, string date = null, string value = null, string quantity = null, string ausJun18Bs = null, string ausJun19Bs = null, string ausJun20Bs = null, string ausCyBs = null, string ausSingleBs = null, string gbpSingleBs = null, string usdSingleBs = null, string ausAverageBs = null, string gbpAverageBs = null, string usdAverageBs = null, string ausBudgetBs = null, string gbpBudgetBs = null, string usdBudgetBs = null, string ausBudgetFy20Bs = null, string ausSingleMrr = null, string ausUseOfFunds = null, string gbpUseOfFunds = null, string frequency = null, string maxRepeats = null, string valueMonthly = null, string ausJun18BsMonthly = null, string ausJun19BsMonthly = null, string ausJun20BsMonthly = null, string ausCyBsMonthly = null, string ausSingleBsMonthly = null, string ausAverageBsMonthly = null, string ausBudgetBsMonthly = null, string ausBudgetFy20BsMonthly = null, string ausSingleMrrMonthly = null, string ausUseOfFundsMonthly = null, string gbpUseOfFundsMonthly = null, string valueArr = null, string ausJun18BsArr = null, string ausJun19BsArr = null, string ausJun20BsArr = null, string ausCyBsArr = null, string ausSingleBsArr = null, string ausAverageBsArr = null, string ausBudgetBsArr = null, string ausBudgetFy20BsArr = null, string ausSingleMrrArr = null, string ausUseOfFundsArr = null, string gbpUseOfFundsArr = null, string dataSource = null)
		{
			LogStructure = new GPMonthlyAndAnnuallyRecurringRevenueStructure
			{MonthlyDate = monthlyDate, Customer = customer, Product = product, InvoiceType = invoiceType, Division = division, TransactionType = transactionType, Date = date, Value = value, Quantity = quantity, AusJun18Bs = ausJun18Bs, AusJun19Bs = ausJun19Bs, AusJun20Bs = ausJun20Bs, AusCyBs = ausCyBs, AusSingleBs = ausSingleBs, GbpSingleBs = gbpSingleBs, UsdSingleBs = usdSingleBs, AusAverageBs = ausAverageBs, GbpAverageBs = gbpAverageBs, UsdAverageBs = usdAverageBs, AusBudgetBs = ausBudgetBs, GbpBudgetBs = gbpBudgetBs, UsdBudgetBs = usdBudgetBs, AusBudgetFy20Bs = ausBudgetFy20Bs, AusSingleMrr = ausSingleMrr, AusUseOfFunds = ausUseOfFunds, GbpUseOfFunds = gbpUseOfFunds, Frequency = frequency, MaxRepeats = maxRepeats, ValueMonthly = valueMonthly, AusJun18BsMonthly = ausJun18BsMonthly, AusJun19BsMonthly = ausJun19BsMonthly, AusJun20BsMonthly = ausJun20BsMonthly, AusCyBsMonthly = ausCyBsMonthly, AusSingleBsMonthly = ausSingleBsMonthly, AusAverageBsMonthly = ausAverageBsMonthly, AusBudgetBsMonthly = ausBudgetBsMonthly, AusBudgetFy20BsMonthly = ausBudgetFy20BsMonthly, AusSingleMrrMonthly = ausSingleMrrMonthly, AusUseOfFundsMonthly = ausUseOfFundsMonthly, GbpUseOfFundsMonthly = gbpUseOfFundsMonthly, ValueArr = valueArr, AusJun18BsArr = ausJun18BsArr, AusJun19BsArr = ausJun19BsArr, AusJun20BsArr = ausJun20BsArr, AusCyBsArr = ausCyBsArr, AusSingleBsArr = ausSingleBsArr, AusAverageBsArr = ausAverageBsArr, AusBudgetBsArr = ausBudgetBsArr, AusBudgetFy20BsArr = ausBudgetFy20BsArr, AusSingleMrrArr = ausSingleMrrArr, AusUseOfFundsArr = ausUseOfFundsArr, GbpUseOfFundsArr = gbpUseOfFundsArr, DataSource = dataSource
			};
		}

		public ILogStructure LogStructure { get; }
		/// <summary>
		/// Keeps no copy of its own, so each call reads the structure's current values.
		/// </summary>
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		/// <summary>
		/// Value and the seventeen columns from AusJun18Bs to GbpUseOfFunds form the base group,
		/// which includes Gbp and Usd variants of Single, Average and Budget. The Monthly and Arr
		/// groups each have twelve fields that mirror Value, the ten Aus columns and GbpUseOfFunds.
		/// They have no Gbp or Usd Single, Average or Budget counterparts.
		/// </summary>
		public class GPMonthlyAndAnnuallyRecurringRevenueStructure : ILogStructure
		{
			public string MonthlyDate { get; set; }
			public string Customer { get; set; }
			public string Product { get; set; }
			public string InvoiceType { get; set; }
			public string Division { get; set; }
			public string TransactionType { get; set; }
			public string Date { get; set; }
			public string Value { get; set; }
			public string Quantity { get; set; }
			public string AusJun18Bs { get; set; }
			public string AusJun19Bs { get; set; }
			public string AusJun20Bs { get; set; }
			public string AusCyBs { get; set; }
			public string AusSingleBs { get; set; }
			public string GbpSingleBs { get; set; }
			public string UsdSingleBs { get; set; }
			public string AusAverageBs { get; set; }
			public string GbpAverageBs { get; set; }
			public string UsdAverageBs { get; set; }
			public string AusBudgetBs { get; set; }
			public string GbpBudgetBs { get; set; }
			public string UsdBudgetBs { get; set; }
			public string AusBudgetFy20Bs { get; set; }
			public string AusSingleMrr { get; set; }
			public string AusUseOfFunds { get; set; }
			public string GbpUseOfFunds { get; set; }
			public string Frequency { get; set; }
			public string MaxRepeats { get; set; }
			/// <summary>
			/// ValueMonthly opens the twelve Monthly fields at parameter twenty-nine, and ValueArr
			/// opens the twelve Arr fields at forty-one, which is why DataSource lands at
			/// fifty-three.
			/// </summary>
			public string ValueMonthly { get; set; }
			public string AusJun18BsMonthly { get; set; }
			public string AusJun19BsMonthly { get; set; }
			public string AusJun20BsMonthly { get; set; }
			public string AusCyBsMonthly { get; set; }
			public string AusSingleBsMonthly { get; set; }
			public string AusAverageBsMonthly { get; set; }
			public string AusBudgetBsMonthly { get; set; }
			public string AusBudgetFy20BsMonthly { get; set; }
			public string AusSingleMrrMonthly { get; set; }
			public string AusUseOfFundsMonthly { get; set; }
			public string GbpUseOfFundsMonthly { get; set; }
			public string ValueArr { get; set; }
			public string AusJun18BsArr { get; set; }
			public string AusJun19BsArr { get; set; }
			public string AusJun20BsArr { get; set; }
			public string AusCyBsArr { get; set; }
			public string AusSingleBsArr { get; set; }
			public string AusAverageBsArr { get; set; }
			public string AusBudgetBsArr { get; set; }
			public string AusBudgetFy20BsArr { get; set; }
			public string AusSingleMrrArr { get; set; }
			public string AusUseOfFundsArr { get; set; }
			public string GbpUseOfFundsArr { get; set; }
			/// <summary>
			/// DataSource is the only field after the Arr group and matches the last constructor
			/// parameter.
			/// </summary>
			public string DataSource { get; set; }
		}
	}
}
