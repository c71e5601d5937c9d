/*
 * Reads, writes and deletes a single Options row whose ID is the subclass's OptionKey, converting
 * between the stored string and T with the subclass's converters. GetValue and SetValue wrap any
 * converter exception in OptionValueConversionException, which carries the value that failed.
 */
using System;
using Shared.Sql.Connection;

namespace Dorlavex.Database.Options
{
	public abstract class AbstractDatabaseOptionFacade<T> : IDatabaseOptionFacade<T>
	{
		protected AbstractDatabaseOptionFacade(IWrappedDBConnection connectionToDatabase)
		{
			SqlConnection = connectionToDatabase ?? throw new ArgumentNullException(nameof(connectionToDatabase));
		}

		#region KeyInformation

		protected abstract string OptionKey { get; }

		#endregion

		#region Serialization

		private IWrappedDBConnection SqlConnection { get; }

		protected abstract T ConvertValueFromString(string value);
		protected virtual string ConvertValueToString(T value)
		{
			return value.ToString();
		}
    #endregion

    #region Single Value manipulation methods
		public void DeleteValue()
		{
			SqlConnection.ExecuteSqlCommand(
				"DELETE [Options] WHERE [ID] = @id",
				new System.Data.SqlClient.SqlParameter("id", OptionKey));
		}

		/// <summary>
		/// A missing row reaches ConvertValueFromString as null, so every converter must handle
		/// null.
		/// </summary>
		public T GetValue()
		{
			string databaseOption = GetStringValue();
			try
			{
				return ConvertValueFromString(databaseOption);
			}
			catch (Exception exception)
			{
				throw new OptionValueConversionException(databaseOption, exception);
			}
		}

		/// <summary>
		/// Conversion runs before any SQL, so a failed conversion leaves the stored row untouched.
		/// A null string is written as a database NULL.
		/// </summary>
		public void SetValue(T value)
		{
			string valueAsString;
			try
			{
				valueAsString = ConvertValueToString(value);
			}
			catch (Exception exception)
			{
				throw new OptionValueConversionException(value, exception);
			}
			SetStringValue(valueAsString);
		}
		
		#endregion

		#region String Manipulation methods

		private string GetStringValue()
		{
			return SqlConnection.StringOrDefault(
				"SELECT [Value] FROM [Options] WHERE [ID] = @id",
				null,
				new System.Data.SqlClient.SqlParameter("id", OptionKey)
				);
		}

		/// <summary>
		/// One batch checks for the row and then updates it or inserts it, so callers need not know
		/// whether the option exists yet.
		/// </summary>
		private void SetStringValue(string value)
		{
			SqlConnection.ExecuteSqlCommand(
				@"
IF EXISTS (SELECT [ID] FROM [Options] WHERE [ID] = @id)
    UPDATE [Options] SET [Value] = @newValue WHERE [ID] = @id
ELSE
    INSERT INTO [Options] ([ID], [Value]) VALUES (@id, @newValue)
",
				new System.Data.SqlClient.SqlParameter("id", OptionKey),
				new System.Data.SqlClient.SqlParameter("newValue", value ?? (object)DBNull.Value));
		}

		#endregion

	}
}
