namespace Dorlavex.FluentSql.DataDefinition
{
	public abstract partial class ViewDefinitionCore
	{
		/// <summary>
		/// A view without its select is reported as an error comment; otherwise the statement ends
		/// with a semicolon, which SQL never has.
		/// </summary>
		public string ToSQLOrError()
		{
			if (_selectStatement.HasNoValue)
				return "-- SQL Error: " + SelectStatementMustExist.Message;

			return SQL + ";";
		}
	}
}
