/*
 * Checks each requested column mapping against the stored item and collects messages rather than
 * throwing. A mapping that fails its data-annotation checks reports only those messages. Otherwise
 * its name must be unique within the request and must match an existing column of the item, and
 * both comparisons ignore case.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Shared.ContextHelpers;
using Shared.Extensions;
using Shared.Validation;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Server.Item.Columns
{
    public class UpdateColumnMappingsColumnValidator : ICommandValidator<UpdateColumnMappingsCommand>
    {
        private IDbSet<EFItem> DbSet { get; }

        public UpdateColumnMappingsColumnValidator(IDbSet<EFItem> dbSet)
        {
            DbSet = dbSet;
        }

        public List<Message> ValidateAndReturnMessages(UpdateColumnMappingsCommand command)
        {
            var item = DbSet.FindOrThrowNotFound(command.ItemID);
            var messages = new List<Message>();
            var addedColumns = new List<ColumnMapping>();
            foreach (var column in command.ColumnMappings)
            {
                var columnValidationMessages = ValidationUtilities.GetValidationMessages(column);
                if (columnValidationMessages.Any())
                {
                    messages.AddMany(columnValidationMessages);
                    // The mapping is skipped and not recorded in addedColumns, so a later
                    // duplicate of an invalid mapping is not reported as NOT_UNIQUE.
                    continue;
                }
                // For example, "Amount" followed by "amount" yields NOT_UNIQUE:amount for the
                // second entry.
                if (addedColumns.Any(p => p.Name.Equals(column.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    messages.Add(new Message("Name", $"NOT_UNIQUE:{column.Name}"));
                }
                if (!item.Columns.Any(i => i.Name.Equals(column.Name, StringComparison.OrdinalIgnoreCase)))
                {
                    messages.Add(new Message("Name", $"INVALID_VALUE:{column.Name}"));
                }

                // Duplicates are recorded as well, so each further copy of a name adds its own
                // NOT_UNIQUE message.
                addedColumns.Add(column);
            }
            return messages;
        }
    }
}
