/*
 * Captures a dashboard's descriptive state, meaning name, description, owner, last modifier and
 * time, solution, external link and deleted flag, as one analytics event whose fields are all
 * strings.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	public class DashboardLog : IOrganisationEventLog
	{
        public static TypeEnum LogType = TypeEnum.DASHBOARD;
        public TypeEnum GetLogType()
        {
            return LogType;
        }
        public DashboardLog(DashboardLogStructure properties)
        {
            LogStructure = properties;
        }
        /// <summary>
        /// ModifiedOn is taken as a preformatted string, so the timestamp in the JSON is exactly
        /// what the caller passed; unset parameters default to null.
        /// </summary>
        public DashboardLog(string dashboardName = null, string description = null, string perAccountId = null, string ownerContactId = null, string modifiedByUserId = null, string modifiedOn = null, string solutionId = null, string isExternal = null, string externalId = null, string isDeleted = null)
		{
			LogStructure = new DashboardLogStructure
			{
				DashboardName = dashboardName, 
				Description = description, 
				PerAccountId = perAccountId, 
				OwnerContactId = ownerContactId, 
				ModifiedByUserId = modifiedByUserId, 
				ModifiedOn = modifiedOn, 
				SolutionId = solutionId, 
				IsExternal = isExternal, 
				ExternalId = externalId, 
				IsDeleted = isDeleted
			};
		}

		public ILogStructure LogStructure { get; }

		public class DashboardLogStructure : ILogStructure
		{
			public string DashboardName { get; set; }

			public string Description { get; set; }

			public string PerAccountId { get; set; }

			public string OwnerContactId { get; set; }

			public string ModifiedByUserId { get; set; }

			public string ModifiedOn { get; set; }

			public string SolutionId { get; set; }

			/// <summary>
			/// IsExternal and ExternalId are set independently, so nothing ties a non-null
			/// ExternalId to IsExternal.
			/// </summary>
			public string IsExternal { get; set; }

			public string ExternalId { get; set; }

			public string IsDeleted { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
