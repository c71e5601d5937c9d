/*
 * Logs that the column builder dialog was opened, with the user GUID, browser, device, OS and two
 * opening times, all held as strings and serialized to JSON through MetricsLogger.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	public class ColumnBuilderDialogOpened : IOrganisationEventLog
	{
        public static TypeEnum LogType = TypeEnum.COLUMN_BUILDER_DIALOG_OPENED;
        public TypeEnum GetLogType()
        {
            return LogType;
        }
        public ColumnBuilderDialogOpened(ColumnBuilderDialogOpenedStructure properties)
        {
            LogStructure = properties;
        }
        /// <summary>
        /// Both Timeopened and Localtimeopened are accepted as already formatted strings; no date
        /// parsing or time zone conversion happens here, so their format is whatever the caller
        /// sends.
        /// </summary>
        public ColumnBuilderDialogOpened(string userguid = null, string browser = null, string device = null, string os = null, string timeopened = null, string localtimeopened = null)
		{
			LogStructure = new ColumnBuilderDialogOpenedStructure
			{
				Userguid = userguid,
				Browser = browser,
				Device = device,
				Os = os,
				Timeopened = timeopened,
				Localtimeopened = localtimeopened
			};
		}

		public ILogStructure LogStructure { get; }

		public class ColumnBuilderDialogOpenedStructure : ILogStructure
		{
			public string Userguid { get; set; }

			public string Browser { get; set; }

			public string Device { get; set; }

			public string Os { get; set; }

			public string Timeopened { get; set; }

			public string Localtimeopened { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
