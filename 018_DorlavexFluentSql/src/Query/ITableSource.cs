/*
 * SQL element usable as a table source, with its own source text.
 */
namespace Dorlavex.FluentSql.Query
{
	public interface ITableSource : ISQLElement
	{
		string TableSourceSQL { get; }
	}
}
