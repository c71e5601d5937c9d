/*
 * Wraps another UpdateItemCommand handler to keep an item's database view in step with its
 * definition. If the stored item is a view and its definition differs from one built from the
 * inbound DTO, the view is dropped before the inner update and recreated after it. The drop, the
 * inner update and the create all run inside an EnsuredTransaction. That transaction is started
 * and committed on the shared connection only if none was already open; otherwise both are left to
 * the outer owner. The notify callback gets the item's object name only after the commit, and only
 * when the view was rebuilt.
 */
using System;
using System.Data.Entity;
using System.Data.SqlClient;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.ItemData;
using Shared.ContextHelpers;
using Shared.CQS;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.Server.Services.UpdateItem
{
    /// <summary>
    /// Optionally cross-cuts the update of an Item to check if its view needs to be recreated.
    /// </summary>
    public class MaybeViewUpdatedDecorator : ICommandHandler<UpdateItemCommand>
    {
        public MaybeViewUpdatedDecorator(ICommandHandler<UpdateItemCommand> updateItemCommandDecoratee,
            IDbSet<EFItem> itemsDbSet,
            ISyncSqlConnectionCache syncSqlConnectionCache,
            ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository,
            Action<string> notifyUnderlyingViewUpdatedAction)
        {
            this.UpdateItemCommandDecoratee = updateItemCommandDecoratee;
            this.ItemsDbSet = itemsDbSet;
            this.SyncSqlConnectionCache = syncSqlConnectionCache;
            this.SyncItemDatabaseObjectRepository = syncItemDatabaseObjectRepository;
            this.NotifyUnderlyingViewUpdatedAction = notifyUnderlyingViewUpdatedAction;
        }

        private ICommandHandler<UpdateItemCommand> UpdateItemCommandDecoratee { get; }

        private IDbSet<EFItem> ItemsDbSet { get; }

        private ISyncSqlConnectionCache SyncSqlConnectionCache { get; }

        private ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository { get; }

        private Action<string> NotifyUnderlyingViewUpdatedAction { get; }

        public void Handle(UpdateItemCommand command)
        {
            var inboundItemModel = command.Model;
            // Loaded before the inner handler runs, so IsView and the compared definition describe
            // the stored state.
            var existingItemEntity = this.ItemsDbSet.FindOrThrowNotFound(inboundItemModel.ID);

            var isUnderlyingViewUpdated = false;

            // If anything throws before Commit, Dispose still ends any transaction this decorator
            // started, so the drop is not committed alone.
            using (var transaction = new EnsuredTransaction(this.SyncSqlConnectionCache))
            {
                if (existingItemEntity.IsView)
                {
                    var existingItemViewDefinition = ItemViewDefinition.FromItemEntity(existingItemEntity);
                    var incomingItemViewDefinition = ItemViewDefinition.FromDTO(inboundItemModel);

                    // Any difference ItemViewDefinition.Equals reports leads to a drop and a later
                    // recreate.
                    if (!existingItemViewDefinition.Equals(incomingItemViewDefinition))
                    {
                        isUnderlyingViewUpdated = true;

                        //Drop the underlying view if one of the item specification property was changed.
                        this.SyncItemDatabaseObjectRepository.DropUnderlyingView(existingItemEntity.ID);
                    }
                }

                // The inner update sits between drop and create, so the view is recreated after
                // the item's new values are applied.
                this.UpdateItemCommandDecoratee.Handle(command);

                //Recreate the underlying view if one of the item specification property was changed.
                if (isUnderlyingViewUpdated)
                {
                    this.SyncItemDatabaseObjectRepository.CreateUnderlyingView(existingItemEntity.ID);
                }

                transaction.Commit();
            }

            // This check is outside the using block, so the notification is reached only after
            // Commit returned without throwing.
            if (isUnderlyingViewUpdated)
            {
                this.NotifyUnderlyingViewUpdatedAction(existingItemEntity.ObjectName);
            }
        }

        /// <summary>
        /// Starts a transaction only when the shared connection has none, and then owns its commit
        /// and disposal.
        /// </summary>
        private class EnsuredTransaction : IDisposable
        {
            public EnsuredTransaction(ISyncSqlConnectionCache syncSqlConnectionCache)
            {
                this.SyncSqlConnectionCache = syncSqlConnectionCache;
                // Captured once; when an outer transaction already existed, Commit and Dispose
                // both return at once and leave that transaction to its owner.
                this.ConnectionHadAmbientTransaction = this.SyncSqlConnectionCache.WrappedSqlConnection.IsExistingTransaction;

                if (!this.ConnectionHadAmbientTransaction)
                {
                    this.SyncSqlConnectionCache.WrappedSqlConnection.StartNewTransaction();
                }
            }

            private ISyncSqlConnectionCache SyncSqlConnectionCache { get; }

            private bool ConnectionHadAmbientTransaction { get; }

            public void Commit()
            {
                if (this.ConnectionHadAmbientTransaction)
                {
                    return;
                }

                this.SyncSqlConnectionCache.WrappedSqlConnection.CommitTransaction(true);
            }

            public void Dispose()
            {
                if (this.ConnectionHadAmbientTransaction)
                {
                    return;
                }

                this.SyncSqlConnectionCache.WrappedSqlConnection.DisposeTransaction();
            }
        }
    }
}
