/*
 * Records the state of one bulk import as a log event made of six string fields, under a
 * bulk-import log type and a fixed source string. The structure is either passed in ready-made or
 * assembled from optional named arguments, then held for the instance's lifetime and handed to
 * MetricsLogger by PayloadToString.
 */
using Newtonsoft.Json;
using NLog;

namespace Dorlavex.InternalAnalytics.Logs
{
	public class HubspotBulkImport : INoOrganisationEventLog
	{
        /// <summary>
        /// Property names keep underscores with a capital first letter; they match the lower-case
        /// constructor parameters only after that first letter is changed.
        /// </summary>
        public class HubspotBulkImportStructure : ILogStructure
        {
            public string Import_id { get; set; }
            /// <summary>
            /// Created_at and Updated_at are plain strings, so nothing checks that Updated_at is
            /// not earlier than Created_at.
            /// </summary>
            public string Created_at { get; set; }
            public string Updated_at { get; set; }
            public string Import_name { get; set; }
            /// <summary>
            /// A string, not a bool, so "true", "True" and "1" are all kept as given.
            /// </summary>
            public string Opt_out_import { get; set; }
            public string State { get; set; }
        }
        public TypeEnum GetLogType() {
			return LogType;
		}
        public string GetSource() {
			return Source;
		}

		public HubspotBulkImport(HubspotBulkImportStructure properties)
		{
			LogStructure = properties;
		}

		/// <summary>
		/// Leaving out an argument leaves that property null, for example new
		/// HubspotBulkImport(import_id: "7", state: "DONE") sets two of the six.
		/// </summary>
		public HubspotBulkImport(string import_id = null, string created_at = null, string updated_at = null, string import_name = null, string opt_out_import = null, string state = null)
		{
			LogStructure = new HubspotBulkImportStructure
			{
				Import_id = import_id,
                Created_at = created_at,
                Updated_at = updated_at,
                Import_name = import_name,
                Opt_out_import = opt_out_import,
                State = state,
			};
		}

		public ILogStructure LogStructure { get; }

		public string PayloadToString()
		{
			return MetricsLogger.PayloadToString(LogStructure);
		}

		public static TypeEnum LogType = TypeEnum.HUBSPOT_BULK_IMPORT;
		public static string Source = "HubSpot";
	}
}
