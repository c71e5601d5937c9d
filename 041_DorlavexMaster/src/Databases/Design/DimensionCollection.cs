/*
 * Presents a project's dimension records as AbstractDimension objects in Position order. Each
 * enumeration sorts the records again and builds new wrappers: ParentDimension for parent records,
 * sharing the project and the ID generator, and ChildDimension for all others.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Models.Project;
using Shared.FunctionalExtensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Databases.Design
{
    public class DimensionCollection : IEnumerable<AbstractDimension>
    {
        private Models.Project.Project Project { get; }

        private NextIdGenerator NextIdGenerator { get; }

        internal DimensionCollection(Models.Project.Project project, NextIdGenerator nextIdGenerator)
        {
            this.Project = project;
            this.NextIdGenerator = nextIdGenerator;
        }

        /// <summary>
        /// The lookup runs over this collection's own enumeration, so it builds wrappers and
        /// matches on the wrapper's GlobalId.
        /// </summary>
        public Maybe<AbstractDimension> GetByGlobalId(Guid globalId) =>
            this.SingleOrNone(d => d.GlobalId == globalId);

        /// <summary>
        /// Sorting happens per call. Project.Dimensions itself is left in its stored order.
        /// </summary>
        public IEnumerator<AbstractDimension> GetEnumerator() =>
            this.Project.Dimensions.OrderBy(d => d.Position).Select(FromDto).GetEnumerator();

        private AbstractDimension FromDto(Dimension dimension) =>
            dimension.IsParent ?
            new ParentDimension(dimension, this.Project, this.NextIdGenerator) :
            new ChildDimension(dimension);

        /// <summary>
        /// The non-generic enumerator forwards to the ordered, wrapped sequence above.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() =>
            this.GetEnumerator();
    }
}
