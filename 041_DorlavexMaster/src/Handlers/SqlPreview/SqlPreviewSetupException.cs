/*
 * Wraps a failure raised while setting up a SQL preview view, keeping the cause as the inner
 * exception.
 */
using System;

namespace Dorlavex.Master.Handlers.SqlPreview
{
	[Serializable]
	public class SqlPreviewSetupException : ApplicationException
	{
		public SqlPreviewSetupException(Exception innerException) : base("Error when setting up a SqlPreview View", innerException)
		{
		}
	}
}
