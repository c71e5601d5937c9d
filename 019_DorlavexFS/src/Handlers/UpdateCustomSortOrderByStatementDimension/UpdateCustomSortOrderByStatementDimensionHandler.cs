/*
 * Upserts a custom sort order keyed by statement ID and dimension name. A missing row is created
 * with the command's values, and an existing row has only its sort order changed.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Dorlavex.FS.Entities;
using Shared.CQS;

namespace Dorlavex.FS.Handlers.UpdateCustomSortOrderByStatementDimension
{
    public class UpdateCustomSortOrderByStatementDimensionHandler : ICommandHandler<UpdateCustomSortOrderByStatementDimensionCommand>
    {
        public UpdateCustomSortOrderByStatementDimensionHandler(DbSet<EFCustomSortOrder> customSortOrderSet)
        {
            CustomSortOrderSet = customSortOrderSet ?? throw new ArgumentNullException(nameof(customSortOrderSet));
        }

        private DbSet<EFCustomSortOrder> CustomSortOrderSet { get; }

        public void Handle(UpdateCustomSortOrderByStatementDimensionCommand query)
        {
            var eFCustomSortOrder = CustomSortOrderSet.FirstOrDefault(cso => cso.StatementID == query.StatementID && cso.DimensionName == query.DimensionName);

            if (eFCustomSortOrder == null)
            {
                // A new row takes the incoming sort order as it is, even when that is null or
                // empty.
                eFCustomSortOrder = new EFCustomSortOrder()
                {
                    StatementID = query.StatementID,
                    DimensionName = query.DimensionName,
                    SortOrder = query.SortOrder
                };

                CustomSortOrderSet.Add(eFCustomSortOrder);
            }
            else
            {
                // A null or empty incoming order keeps the stored one. For example, stored X with
                // incoming "" stays X, while incoming Y replaces it.
                eFCustomSortOrder.SortOrder = string.IsNullOrEmpty(query.SortOrder) ? eFCustomSortOrder.SortOrder : query.SortOrder;
            }
        }
    }
}
