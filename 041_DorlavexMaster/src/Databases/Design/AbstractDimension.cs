/*
 * Wraps a Dimension entity so callers can read its id, global id, position and title and manage
 * its data items through it. Data items are returned as DataItemWrapper objects built fresh on
 * each read. AddDataItem appends a new locked entry after checking that the source item is not
 * already present. Subclasses remove entries through RemoveDataItemInternal.
 */
using CSharpFunctionalExtensions;
using Dorlavex.ETL;
using Dorlavex.ETL.DatabaseDesigns;
using System;
using Dorlavex.Master.Models.Project;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Abstractions.DTO;
using Shared.FunctionalExtensions;

namespace Dorlavex.Master.Databases.Design
{
    public abstract class AbstractDimension
    {
        public AbstractDimension(Dimension dimension)
        {
            Dimension = dimension;
        }

        protected Dimension Dimension { get; }

        public int Id => Dimension.ID;

        public Guid GlobalId => Dimension.GlobalID.Value;

        public int Position => Dimension.Position;

        public DimensionName Name
        {
            get => (DimensionName)Dimension.Title;
            set => Dimension.Title = value.Value;
        }

        public IEnumerable<DataItemWrapper> DataItems => Dimension.DataItems.Select(di => new DataItemWrapper(di));

        public Result<DataItemWrapper> AddDataItem(DataPoolItem dataPoolItem)
        {
            // A duplicate is found by comparing the pool item's ItemID with each existing data
            // item's id. A match returns a failure and leaves the list unchanged.
            if (Dimension.DataItems.Any(di => di.id == dataPoolItem.ItemID))
            {
                return Result.Failure<DataItemWrapper>($"Item '{dataPoolItem.ItemID}' is already a data item for this dimension.");
            }

            // Positions grow from the current maximum, not from the count: existing positions 1
            // and 3 give 4, and an empty list gives 1.
            var newDataItemPosition = Dimension.DataItems.Any() ? Dimension.DataItems.Max(di => di.position) + 1 : 0 + 1;

            var newDataItem = new DataItems
            {
                id = dataPoolItem.ItemID,
                name = dataPoolItem.ItemName,
                position = newDataItemPosition,
                sourceID = dataPoolItem.SourceID,
                sourceName = dataPoolItem.SourceName,
                isLocked = true
            };

            Dimension.DataItems.Add(newDataItem);

            return new DataItemWrapper(newDataItem);
        }

        public Maybe<DataItemWrapper> GetDataItem(int dataItemId) => 
            this.DataItems.SingleOrNone(di => di.Id == dataItemId);

        protected bool RemoveDataItemInternal(int dataItemId)
        {
            var dataItemWrapper = GetDataItem(dataItemId);

            // The wrapper is used only to find the id. The entity to remove is looked up again in
            // Dimension.DataItems, and an unknown id returns false.
            return dataItemWrapper.Match(
                dataItem => Dimension.DataItems.Remove(Dimension.DataItems.Single(di => di.id == dataItem.Id)), 
                () => false);
        }
    }
}
