/*
 * Disposable handle on a live database that exposes its streams, measures and dimensions, sets its
 * post-build modified time and project version, and starts, commits or disposes a transaction.
 */
using System;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Databases.Edit.LiveModels
{
    public interface ILiveDatabase : IDisposable
    {
        ILiveStreams Streams { get; }
        ILiveMeasures Measures { get; }
        ILiveDimensions Dimensions { get; }
        void SetPostBuildModifiedOn(DateTime dateTime);
        void SetProjectVersion(Project design);
        void StartNewTransaction();
        void CommitTransaction();
        void DisposeTransaction();
    }
}
