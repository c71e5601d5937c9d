/*
 * Exception type that carries a message and, optionally, the exception that caused it.
 */
using System;

namespace Dorlavex.Master.Contexts.SyncSource.Storage
{
	public class SourceStorageException : Exception
	{
		public SourceStorageException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Keeps the causing exception as InnerException, so its stack trace survives.
		/// </summary>
		public SourceStorageException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
