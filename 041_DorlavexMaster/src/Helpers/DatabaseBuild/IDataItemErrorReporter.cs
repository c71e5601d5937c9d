/*
 * Reports on a data item and returns a bool from ReportAndExclude.
 */
using System.Data.SqlClient;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public interface IDataItemErrorReporter
    {
        bool ReportAndExclude(DataItems dataItem);
    }
}
