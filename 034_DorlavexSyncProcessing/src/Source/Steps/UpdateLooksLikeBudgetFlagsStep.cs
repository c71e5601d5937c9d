/*
 * Copies the LooksLikeBudgetData flag from each item's database object record onto the item
 * entity, for every item of the source.
 */
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.ItemData;

namespace Dorlavex.Sync.Processing.Source.Steps
{
    internal class UpdateLooksLikeBudgetFlagsStep : Step
    {
        public override string Identifier { get; } = nameof(UpdateLooksLikeBudgetFlagsStep);
        private ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository { get; }
        private EFSource Source { get; }
        private ISyncDbContext SyncDbContext { get; }

        public UpdateLooksLikeBudgetFlagsStep(ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository, EFSource source, ISyncDbContext syncDbContext)
        {
            SyncItemDatabaseObjectRepository = syncItemDatabaseObjectRepository;
            Source = source;
            SyncDbContext = syncDbContext;
        }

        protected override void StepImplementation()
        {
            // Items with no database object are left unchanged. SaveChanges runs after each
            // updated item, so flags already copied stay saved if a later item throws.
            foreach (var entity in Source.Items)
            {
                var itemDatabaseObject = SyncItemDatabaseObjectRepository.GetForItem(entity.ID);

                if (!itemDatabaseObject.HasNoValue)
                {
                    entity.LooksLikeBudgetData = itemDatabaseObject.GetValueOrThrow((string)null).LooksLikeBudgetData;
                    SyncDbContext.SaveChanges();
                }
            }
        }
    }
}
