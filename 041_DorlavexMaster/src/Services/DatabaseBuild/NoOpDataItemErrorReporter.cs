/*
 * Implements IDataItemErrorReporter with a ReportAndExclude that returns false for every data item
 * passed in.
 */
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Helpers.DatabaseBuild;

namespace Dorlavex.Master.Services.DatabaseBuild
{
	class NoOpDataItemErrorReporter : IDataItemErrorReporter
	{
		public bool ReportAndExclude(DataItems dataItem) => false;
	}
}
