using Dorlavex.Master;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels.CustomActions;
using Shared.Helpers;
using System.Data;
using ExecutionHelper = Dorlavex.Query.ExecutionHelper;
using QueryResult = Dorlavex.Query.QueryResult;

namespace Dorlavex.Master.Helpers.CustomAction
{
	/// <summary>
	/// The QueryAPI allows a stored procedure to make use of Dorlavex queries. The scope in which
	/// the stored procedure is executed typically does not have access to the Dorlavex server,
	/// and therefore, cannot perform its own query execution.
	/// </summary>
	public class QueryAPI : IQueryAPI
	{
		public QueryAPI(IFavouriteContext favouriteContext, QueryContext queryContext, IDatabaseMetadataProvider databaseMetadataProvider)
		{
			FavouriteContext = favouriteContext;
			QueryContext = queryContext;
			DatabaseMetadataProvider = databaseMetadataProvider;
		}

		private IFavouriteContext FavouriteContext { get; }

		private QueryContext QueryContext { get; }

		private IDatabaseMetadataProvider DatabaseMetadataProvider { get; }

		/// <summary>
		/// Provides the ability to provide a query (expressed in JSON) which is first processed by
		/// dorlavex and then saved out as a CSV at the path provided
		/// </summary>
		/// <param name="databaseID">the ID of the database in BI Server upon which the query will run</param>
		/// <param name="queryJSON">the JSON of the query that will be executed</param>
		/// <param name="filePath">the path to which the CSV should be saved</param>
		public void QueryToCsvFile(int databaseID, string queryJSON, string filePath)
		{
			var query = QueryXml.FromJson(queryJSON);

			var result = ProcessQuery(databaseID, query);

			// Only the main result table is written; any other tables in the result are discarded.
			ExportHelper.DataTableToCsv(filePath, result.Main);
		}

		/// <summary>
		/// Provides the ability to provide the ID of a favourite and to save out the results of
		/// the query in a CSV at the path provided
		/// </summary>
		/// <param name="favouriteID">the ID of the favourite whose query will be processed and saved to file</param>
		/// <param name="filePath">the path to which the CSV should be saved</param>
		public void FavouriteToCsvFile(int favouriteID, string filePath)
		{
			var favouriteQuery = FavouriteContext.GetByID(favouriteID);

			var query = QueryXml.FromXml(favouriteQuery.Xml);

			var result = ProcessQuery(favouriteQuery.DatabaseID, query);

			ExportHelper.DataTableToCsv(filePath, result.Main);
		}

		/// <summary>
		/// Provides the ability to apply a query (expressed in JSON) which is processed by Dorlavex
		/// and returned as a data table for the custom action to interact with.
		/// </summary>
		/// <param name="databaseID">the ID of the database in BI Server upon which the query will run</param>
		/// <param name="queryJson">the JSON of the query that will be executed</param>
		public DataTable QueryToDataTable(int databaseID, string queryJson)
		{
			var query = QueryXml.FromJson(queryJson);

			var result = ProcessQuery(databaseID, query);

			return result.Main;
		}

		/// <summary>
		/// Provides the ability to apply the query of a favourite (indicated by its ID) and
		/// returns a data table for the custom action to interact with.
		/// </summary>
		/// <param name="favouriteID">the ID of the favourite whose query will be processed</param>
		public DataTable FavouriteToDataTable(int favouriteID)
		{
			var favouriteQuery = FavouriteContext.GetByID(favouriteID);
			var query = QueryXml.FromXml(favouriteQuery.Xml);
			var result = ProcessQuery(favouriteQuery.DatabaseID, query);
			return result.Main;
		}

		/// <summary>
		/// Helper to reduce code duplication between the different query functions.
		/// </summary>
		/// <param name="databaseID">The database on which to process the query.</param>
		/// <param name="queryXml">The query to process.</param>
		private QueryResult ProcessQuery(int databaseID, QueryXml queryXml)
		{
			// Metadata is fetched for the given database on every call.
			var query = new ExecutionHelper.DatabaseQuery(QueryContext.QueryService, queryXml, databaseID, DatabaseMetadataProvider.GetMetadata(databaseID));
			query.Process();
			return query.Result;
		}
	}
}
