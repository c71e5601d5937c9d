/*
 * Raised by AbstractDatabaseOptionFacade when a value fails conversion, keeping the value and the
 * cause.
 */
using System;

namespace Dorlavex.Database.Options
{
	public class OptionValueConversionException : System.Exception
	{
		public OptionValueConversionException(object value, Exception innerException)
			:  base(string.Format("Cannot convert value '{0}'.", value), innerException)
		{
			Value = value;
		}

		public object Value { get; }
	}
}
