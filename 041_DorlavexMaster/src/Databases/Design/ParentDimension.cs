using CSharpFunctionalExtensions;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Master.Models.Project;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Databases.Design
{
    /// <summary>
    /// Wraps a parent Dimension row and edits the shared Project.Dimensions list, where parents and
    /// their children share one position sequence.
    /// </summary>
    public class ParentDimension : AbstractDimension
    {
        internal ParentDimension(Dimension dimension, Project project, NextIdGenerator nextIdGenerator)
            : base(dimension)
        {
            // Only parent rows are accepted; child rows are wrapped by ChildDimension instead.
            if (!dimension.IsParent)
            {
                throw new ArgumentException("dimension is not a parent dimension.");
            }

            Project = project;
            NextIdGenerator = nextIdGenerator;
        }

        private Project Project { get; }
        private NextIdGenerator NextIdGenerator { get; }


        /// <summary>Gets a collection of this ParentDimension's child dimensions, ordered by position.</summary>
        public IEnumerable<ChildDimension> ChildDimensions => Project.Dimensions
            .Where(d => d.ParentID == Dimension.ID)
            .OrderBy(d => d.Position)
            .Select(FromDto);


        /// <summary>
        /// Creates a new child dimension on the dimension.
        /// </summary>
        /// <returns>
        /// A 'success' result containing the new child dimension,
        /// or a 'failure' result with a reason in the result.
        /// </returns>
        public Result<ChildDimension> AddChild(DimensionName dimensionName)
        {
            // Names must be unique across every dimension in the project, parents and children
            // alike, not just among this parent's children.
            if (Project.Dimensions.Any(d => d.Title == dimensionName.Value))
            {
                return Result.Failure<ChildDimension>($"Dimension with name '{dimensionName}' already exists.");
            }

            var childDimension = new Dimension
            {
                GlobalID = Guid.NewGuid(),
                ID = NextIdGenerator.GetNext(),
                Name = dimensionName.Value,
                ParentID = Id,
                Position = new[] { Position }.Concat(ChildDimensions.Select(a => a.Position)).Max() + 1,
                Title = dimensionName.Value,
                IsLocked = true
            };

            // Every dimension at or after the new position moves down by one so positions stay
            // unique. This runs before the Add, so the new row itself is not shifted.
            foreach (var dimension in Project.Dimensions.Where(p => p.Position >= childDimension.Position))
            {
                dimension.Position += 1;
            }

            Project.Dimensions.Add(childDimension);

            return FromDto(childDimension);
        }

        /// <summary>
        /// Removes a child dimension from the dimension.
        /// </summary>
        /// <returns>
        /// A 'success' result containing the same dimension the operation was performed on,
        /// or a 'failure' result with a reason in the result.
        /// </returns>
        public Result<ParentDimension> RemoveChild(int childDimensionId)
        {
            var childDimension = ChildDimensions.FirstOrDefault(d => d.Id == childDimensionId);

            if (childDimension == null)
            {
                return Result.Failure<ParentDimension>($"Dimension ID '{childDimensionId}' is not a child dimension of dimension '{Name}'.");
            }

            // A child that any data item still maps a column to is refused, so no mapping is left
            // pointing at a removed dimension.
            if (DataItems.Any(di => di.GetMappedColumnName(childDimension).HasValue))
            {
                return Result.Failure<ParentDimension>($"Cannot remove dimension '{childDimension.Name}' as it has one or more mappings.");
            }

            // Removing the row leaves a gap in the positions; the later ones are not renumbered.
            Project.Dimensions.Remove(Project.Dimensions.Single(dimension => dimension.ID == childDimensionId));
            return this;
        }

        /// <summary>
        /// Removes a data item from this dimension.
        /// </summary>
        /// <returns>
        /// A 'success' result containing the same dimension the operation was performed on,
        /// or a 'failure' result with a reason in the result.
        /// </returns>
        public Result<ParentDimension> RemoveDataItem(int dataItemId)
        {
            // Fails when the data item does not belong to this dimension.
            if (!RemoveDataItemInternal(dataItemId))
            {
                return Result.Failure<ParentDimension>($"Data item ID '{dataItemId}' does not belong to dimension '{Name}'.");
            }

            return this;
        }

        private ChildDimension FromDto(Dimension dimension) => new ChildDimension(dimension);
    }
}
