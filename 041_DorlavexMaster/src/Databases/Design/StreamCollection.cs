/*
 * Presents a project's streams as StreamWrapper objects ordered by position and finds one by
 * global id. The list is rebuilt from Project.Streams each time it is enumerated.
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
    public class StreamCollection : IEnumerable<StreamWrapper>
    {
        internal StreamCollection(Project project)
        {
            Project = project;
        }

        private Project Project { get; }


        /// <returns>All streams ordered by position.</returns>
        public IEnumerator<StreamWrapper> GetEnumerator() => Project.Streams
            .OrderBy(stream => stream.Position)
            .Select(FromDto)
            .GetEnumerator();

        /// <summary>
        /// Gets a stream based on its global id.
        /// </summary>
        public Maybe<StreamWrapper> GetByGlobalId(Guid globalId) => this.SingleOrNone(stream => stream.GlobalId == globalId);


        /// <summary>
        /// Setting a wrapper's Position or Name writes straight through to the underlying project
        /// stream.
        /// </summary>
        private StreamWrapper FromDto(Dorlavex.Master.Models.Project.Stream stream) => new StreamWrapper(stream);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
