/*
 * Defines an exception that can carry an HTTP status code alongside the usual message and inner
 * exception.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Dorlavex.Controllers.API
{
	[Serializable]
	internal class HttpErrorException : Exception
	{
		/// <summary>
		/// Only the two constructors that take a code set this field; the others leave it at the
		/// enum's default value.
		/// </summary>
		public HttpStatusCode ErrorCode;

		public HttpErrorException()
		{
		}

		public HttpErrorException(HttpStatusCode errorCode)
		{
			ErrorCode = errorCode;
		}

		public HttpErrorException(HttpStatusCode errorCode, string message) : base(message)
		{
			ErrorCode = errorCode;
		}

		public HttpErrorException(string message) : base(message)
		{
		}

		public HttpErrorException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected HttpErrorException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
