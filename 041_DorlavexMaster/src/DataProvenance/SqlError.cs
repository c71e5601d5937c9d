/*
 * Immutable pair of an optional error code and a message for a failed SQL operation.
 */
namespace Dorlavex.Master.DataProvenance
{
	public readonly struct SqlError
	{
		public SqlError(int? errorCode, string message)
		{
			Code = errorCode;
			Message = message;
		}

		public int? Code { get; }
		public string Message { get; }
	}
}
