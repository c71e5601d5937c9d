/*
 * Describes one database for analytics: console domain, account, machine instance, region and
 * organisation, names and id, type, file and used sizes, SQL Server build, availability and vacuum
 * flags, build time, date range, size, transaction count, version, index type and swap method.
 * Either constructor fills a DatabaseDetailsStructure of 22 string properties, and PayloadToString
 * hands it to MetricsLogger's shared JSON serializer.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	public class DatabaseDetails : IOrganisationEventLog
	{
	    public static TypeEnum LogType = TypeEnum.DATABASE_DETAILS;
	    public TypeEnum GetLogType()
	    {
	        return LogType;
	    }
	    public DatabaseDetails(DatabaseDetailsStructure properties)
	    {
	        LogStructure = properties;
	    }
	    /// <summary>
	    /// Sizes come in as strings, so FileSize_MB "512" and Used_MB "300" are stored and written
	    /// verbatim; no unit conversion or comparison between them happens here.
	    /// </summary>
	    public DatabaseDetails(string consoleDomain = null, string accountId = null, string machineInstanceName = null, string regionID = null, string organisationName = null, string databaseName = null, string databaseDisplayName = null, string databaseId = null, string databaseType = null, string fileSize_MB = null, string used_MB = null, string sqlServerBuild = null, string isAvailable = null, string isVacuum = null, string lastBuilt = null, string maxDate = null, string minDate = null, string size = null, string transactionCount = null, string version = null, string indexType = null, string swapMethod = null)
		{
			LogStructure = new DatabaseDetailsStructure
			{
				ConsoleDomain = consoleDomain, 
				AccountId = accountId, 
				MachineInstanceName = machineInstanceName, 
				RegionID = regionID, 
				OrganisationName = organisationName, 
				DatabaseName = databaseName, 
				DatabaseDisplayName = databaseDisplayName, 
				DatabaseId = databaseId, 
				DatabaseType = databaseType, 
				FileSize_MB = fileSize_MB, 
				Used_MB = used_MB, 
				SqlServerBuild = sqlServerBuild, 
				IsAvailable = isAvailable, 
				IsVacuum = isVacuum, 
				LastBuilt = lastBuilt, 
				MaxDate = maxDate, 
				MinDate = minDate, 
				Size = size, 
				TransactionCount = transactionCount, 
				Version = version, 
				IndexType = indexType, 
				SwapMethod = swapMethod
				
			};
		}

		public ILogStructure LogStructure { get; }

		public class DatabaseDetailsStructure : ILogStructure
		{
			public string ConsoleDomain { get; set; }

			public string AccountId { get; set; }

			public string MachineInstanceName { get; set; }

			public string RegionID { get; set; }

			public string OrganisationName { get; set; }

			public string DatabaseName { get; set; }

			public string DatabaseDisplayName { get; set; }

			public string DatabaseId { get; set; }

			public string DatabaseType { get; set; }

			/// <summary>
			/// The _MB suffix in the name is the only unit marker; the value itself is plain text.
			/// </summary>
			public string FileSize_MB { get; set; }

			public string Used_MB { get; set; }

			public string SqlServerBuild { get; set; }

			public string IsAvailable { get; set; }

			public string IsVacuum { get; set; }

			public string LastBuilt { get; set; }

			/// <summary>
			/// MaxDate and MinDate are independent strings, so their order is not enforced.
			/// </summary>
			public string MaxDate { get; set; }

			public string MinDate { get; set; }

			public string Size { get; set; }

			public string TransactionCount { get; set; }

			public string Version { get; set; }

			public string IndexType { get; set; }

			public string SwapMethod { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
