/*
 * Describes one workflow action on a tab row as an analytics event: acting user, tab, row
 * coordinates, target user and status, kept as strings and serialized to JSON on request.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
	public class BFWorkflowAction : IOrganisationEventLog
	{
        public static TypeEnum LogType = TypeEnum.BF_WORKFLOW_ACTION;
        public TypeEnum GetLogType()
        {
            return LogType;
        }
		public BFWorkflowAction(BFWorkflowActionStructure properties)
		{
			LogStructure = properties;
		}
		/// <summary>
		/// RowCoordinates arrives as one string and is stored as is; nothing here splits or checks
		/// it.
		/// </summary>
		public BFWorkflowAction(string userId = null, string tabId = null, string rowCoordinates = null, string targetUserId = null, string status = null)
		{
			LogStructure = new BFWorkflowActionStructure
			{
				UserId = userId, 
				TabId = tabId, 
				RowCoordinates = rowCoordinates, 
				TargetUserId = targetUserId, 
				Status = status
				
			};
		}

		public ILogStructure LogStructure { get; }

		public class BFWorkflowActionStructure : ILogStructure
		{
			public string UserId { get; set; }

			public string TabId { get; set; }

			public string RowCoordinates { get; set; }

			public string TargetUserId { get; set; }

			public string Status { get; set; }
		}

		public string PayloadToString()
		{
		    return MetricsLogger.PayloadToString(LogStructure);
		}
	}
}
