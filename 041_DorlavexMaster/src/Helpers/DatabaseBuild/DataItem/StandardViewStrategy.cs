/*
 * Creates and drops one view per project data item in a sync item usage. Each view selects that
 * item's conversion columns from the sync item's qualified name. When the item has an out-of-range
 * date filter, its predicate becomes the view's where clause.
 */
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Helpers.DatabaseBuild.Repositories;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public class StandardViewStrategy : DataItemViewStrategy
    {
        private readonly ISyncSchemaRepository _syncSchemaRepository;
        public StandardViewStrategy(ISyncSchemaRepository syncSchemaRepository)
        {
            _syncSchemaRepository = syncSchemaRepository;
        }

        public override void CreateViews(SyncItemUsage usage)
        {
            // The qualified name is resolved once per usage through the static
            // SyncSchemaRepository member, not the injected repository.
            var quallifiedSyncName = SyncSchemaRepository.GetQualifiedName(usage.SyncItem.QueryTarget);
            foreach (var projectDataItem in usage.ProjectDataItems)
            {
                // DropViews uses the same GetViewName, so each view created here is the one it
                // drops.
                var viewName = GetViewName(projectDataItem);
                // Columns appear in the order of the item's ConversionModels.
                var columns = projectDataItem.ConversionModels.Select(x => x.Select);
                var viewStatement = new CreateViewStatement(
                    viewName: viewName,
                    select: columns,
                    from: quallifiedSyncName,
                    where: projectDataItem.OutOfRangeDateFieldFilter.Map(filter => filter.Predicate)
                );

                _syncSchemaRepository.CreateView(viewStatement);
            }
        }

        public override void DropViews(SyncItemUsage usage)
        {
            foreach (var projectDataItem in usage.ProjectDataItems)
            {
                _syncSchemaRepository.DropView(GetViewName(projectDataItem));
            }
        }
    }
}
