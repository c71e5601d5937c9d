/*
 * Pairs a project data item with its reference count. The constructor stores both values as given,
 * without any checks.
 */
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public class ProjectDataItemUsage
    {
        public DataItems DataItem { get; }
        public int ReferenceCount { get; }

        public ProjectDataItemUsage(DataItems dataItem, int referenceCount)
        {
            DataItem = dataItem;
            ReferenceCount = referenceCount;
        }
    }
}
