using System.Collections.Generic;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    /// <summary>
    /// A data item view manager that can create and tidy-up the required views.
    /// </summary>
    internal interface IDataItemViewManager
    {
        /// <summary>
        /// Creates the views that the build needs for the sync item usages. TryDropViews removes
        /// them afterwards, and its name marks the cleanup as an attempt.
        /// </summary>
        void CreateViews(IEnumerable<DataItem.SyncItemUsage> syncItemUsages);
        string GetFullyQualifiedFromSource(DataItems dataItem);
        void TryDropViews();
    }
}
