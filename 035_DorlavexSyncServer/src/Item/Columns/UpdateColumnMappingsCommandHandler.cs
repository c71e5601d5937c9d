/*
 * Applies column mappings to a stored item. It loads the item by ID and throws a ConflictException
 * that embeds the item's status when that status is in COLUMN_MAPPINGS_UNAVAILABLE_STATUSES.
 * Otherwise it writes each mapping's type code onto the item column whose name matches. It only
 * changes entity properties and calls no save itself.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Constants.Sync;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.CQS;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Server.Item.Columns
{
    public class UpdateColumnMappingsCommandHandler : ICommandHandler<UpdateColumnMappingsCommand>
    {
        private IDbSet<EFItem> DbSet { get; }

        const string ITEM_UNAVAILABLE = "ITEM_UNAVAILABLE:{0}";

        static string ItemUnavailableMessage(string status)
        {
            return string.Format(ITEM_UNAVAILABLE, status);
        }

        public UpdateColumnMappingsCommandHandler(IDbSet<EFItem> dbSet)
        {
            DbSet = dbSet;
        }

        public void Handle(UpdateColumnMappingsCommand command)
        {
            var item = DbSet.FindOrThrowNotFound(command.ItemID);

            if (Dorlavex.Constants.Sync.Constants.COLUMN_MAPPINGS_UNAVAILABLE_STATUSES.Contains(item.Status))
            {
                throw new ConflictException(ItemUnavailableMessage(item.Status));
            }

            SetColumnMappingsForItem(item, command.ColumnMappings);
        }

        private void SetColumnMappingsForItem(EFItem item, IEnumerable<ColumnMapping> columnMappings)
        {
            foreach (var mapping in columnMappings)
            {
                // First throws when no column matches, which the column validator guards against
                // when it runs beforehand. Matching ignores case. A null type code is written as
                // null, and when a name repeats, the last mapping wins.
                item.Columns.First(c => c.Name.Equals(mapping.Name, StringComparison.OrdinalIgnoreCase)).UserDefinedType = mapping.UserDefinedType;
            }
        }
    }
}
