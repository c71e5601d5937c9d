/*
 * Holds one allocation entry of subaccount, FS category and FS cash-flow category strings as a log
 * event that reports a fixed log type and source from static fields and hands its structure to
 * MetricsLogger.PayloadToString for the payload text.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	public class GLAllocationFSTable : INoOrganisationEventLog
	{
		public static TypeEnum LogType = TypeEnum.GL_ALLOCATION_FS_TABLE;
		public static string Source = "Excel";
		public TypeEnum GetLogType() { return LogType; }
		public string GetSource() { return Source; }

		public GLAllocationFSTable(GLAllocationFSTableStructure properties){LogStructure = properties;}

		/// <summary>
		/// Omitted arguments stay null, and a single bare null argument binds to the structure
		/// constructor instead, which leaves LogStructure null.
		/// </summary>
		public GLAllocationFSTable(string subaccount = null, string fsCategory = null, string fsCashFlowCategory = null)
		{
			LogStructure = new GLAllocationFSTableStructure
			{Subaccount = subaccount, FsCategory = fsCategory, FsCashFlowCategory = fsCashFlowCategory};
		}

		public ILogStructure LogStructure { get; }
		public string PayloadToString() { return MetricsLogger.PayloadToString(LogStructure); }

		public class GLAllocationFSTableStructure : ILogStructure
		{
			public string Subaccount { get; set; }
			public string FsCategory { get; set; }
			public string FsCashFlowCategory { get; set; }
		}
	}
}
