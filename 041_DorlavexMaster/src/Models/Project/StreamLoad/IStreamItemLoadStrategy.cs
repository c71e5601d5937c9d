/*
 * Loads one stream data item from column lists, joins, the builder, a connection and the source
 * name; AdditionalWhereClause is settable and holds extra AND filter clauses.
 */
using System.Collections.Generic;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.RealTime;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Models.Project.StreamLoad
{
	internal interface IStreamItemLoadStrategy : ILoadStrategy
	{
        AndFilterClauses AdditionalWhereClause { get; set; }

        void LoadItem(List<string> buildColumns, List<string> syncColumns, List<string> joins, IDatabaseBuilder DatabaseBuilder, IWrappedDBConnection dbConnection, Stream stream, string fullyQualifiedSource, DataItems dataItem);
	}
}
