/*
 * Processes a whole stream, and selects the item load strategy for each data item given the
 * builder, stream and a real-time build request.
 */
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.RealTime;

namespace Dorlavex.Master.Models.Project.StreamLoad
{
	internal interface IStreamLoadStrategy : ILoadStrategy
	{
		void ProcessStream(IDatabaseBuilder databaseBuilder, Stream stream);
		IStreamItemLoadStrategy GetStreamItemLoadStrategy(IDatabaseBuilder databaseBuilder, Stream stream, DataItems dataItem, StreamDataBuildRequest realTimeBuildRequest);
	}
}
