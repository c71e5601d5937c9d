/*
 * Updates a stored custom sort order from the command's model by copying its statement ID,
 * dimension name and sort order onto the matching entity; all other fields are left as they are.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Dorlavex.FS.Entities;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.UpdateCustomSortOrder
{
    public class UpdateCustomSortOrderHandler : ICommandHandler<UpdateCustomSortOrderCommand>
    {
        public UpdateCustomSortOrderHandler(DbSet<EFCustomSortOrder> customSortOrderSet)
        {
            CustomSortOrderSet = customSortOrderSet ?? throw new ArgumentNullException(nameof(customSortOrderSet));
        }

        private DbSet<EFCustomSortOrder> CustomSortOrderSet { get; }

        public void Handle(UpdateCustomSortOrderCommand command)
        {
            // Single throws when no row, or more than one row, has this ID.
            var eFCustomSortOrder = CustomSortOrderSet.Single(cso => cso.ID == command.Updated.ID);

            eFCustomSortOrder.StatementID = command.Updated.StatementID;
            eFCustomSortOrder.DimensionName = command.Updated.DimensionName;
            eFCustomSortOrder.SortOrder = command.Updated.SortOrder;
        }
    }
}
