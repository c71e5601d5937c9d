/*
 * Extends item loading with hooks around a load and a per-item processing step; each takes the
 * builder, a connection and the data item.
 */
using System.Collections.Generic;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Models.Project.StreamLoad
{
	internal interface IInternalStreamItemLoadStrategy : IStreamItemLoadStrategy
	{
		/// <summary>
		/// OnLoading receives the fully qualified source but OnLoaded does not, so only this hook
		/// gets it as a parameter.
		/// </summary>
		void OnLoading(IDatabaseBuilder DatabaseBuilder, IWrappedDBConnection dbConnection, Stream stream, string fullyQualifiedSource, DataItems dataItem);
		void OnLoaded(IDatabaseBuilder DatabaseBuilder, IWrappedDBConnection dbConnection, Stream stream, DataItems dataItem);
		void ProcessItem(List<string> buildColumns, List<string> syncColumns, List<string> joins, IDatabaseBuilder databaseBuilder, IWrappedDBConnection dbConnection, string fullyQualifiedSource, DataItems dataItem);
	}
}
