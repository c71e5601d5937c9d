using Dorlavex.QueryModels;

namespace Dorlavex.Query.ExecutionHelper
{
	/// <summary>
	/// Checks or amends a query definition before it runs; throws when the query cannot run.
	/// </summary>
	public interface IValidation
	{
		void ApplyTo(QueryXml queryXml);
	}
}
