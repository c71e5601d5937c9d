/*
 * Presents a project's parent dimensions as ParentDimension wrappers ordered by position. The
 * wrappers are built fresh from Project.Dimensions on each enumeration, so changes to the project
 * show on the next pass. Each wrapper receives the same project and id generator.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Models.Project;
using Shared.FunctionalExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Databases.Design
{
    public class ParentDimensionCollection : IEnumerable<ParentDimension>
    {
        internal ParentDimensionCollection(Project project, NextIdGenerator nextIdGenerator)
        {
            Project = project;
            NextIdGenerator = nextIdGenerator;
        }

        private Project Project { get; }
        private NextIdGenerator NextIdGenerator { get; }


        /// <returns>All parent dimensions ordered by position.</returns>
        public IEnumerator<ParentDimension> GetEnumerator() => Project.Dimensions
            .Where(d => d.IsParent)
            .OrderBy(d => d.Position)
            .Select(FromDto)
            .GetEnumerator();

        /// <summary>
        /// Gets a parent dimension based on its global id.
        /// </summary>
        public Maybe<ParentDimension> GetByGlobalId(Guid globalId) => this.SingleOrNone(d => d.GlobalId == globalId);


        /// <summary>
        /// Every wrapper shares one NextIdGenerator, so new child ids come from the same generator
        /// whichever wrapper creates them.
        /// </summary>
        private ParentDimension FromDto(Dimension dimension) => new ParentDimension(dimension, Project, NextIdGenerator);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
