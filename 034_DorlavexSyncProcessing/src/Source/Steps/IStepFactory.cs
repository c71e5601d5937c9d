/*
 * Builds the sequence of steps to run for a source, given the source and the source set.
 */
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.Entities;
using System.Collections.Generic;
using System.Data.Entity;

namespace Dorlavex.Sync.Processing.Source.Steps
{
    public interface IStepFactory
    {
        IEnumerable<IStep> CreateSteps(EFSource source, IDbSet<EFSource> sources);
    }
}
