/*
 * A handle to one built database. It exposes a dedicated connection and option facades for the
 * post-build modification time, the project version and a per-item real-time sequence. It also
 * provides stream maintenance: creating and renaming streams, reordering them, filling their
 * dimension and measure entries, and deleting stream and related entries.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Database.Options;
using Dorlavex.Master.Models.Project;
using Shared.Sql.Connection;

namespace Dorlavex.Master.BuiltDatabase
{
    /// <summary>
    /// Extends IDisposable, so each obtained handle should be disposed, for example with a using
    /// block.
    /// </summary>
    public interface IBuiltDatabase : IDisposable
    {
        IWrappedDBConnection DedicatedDBConnection { get; }

        IDatabaseOptionFacade<DateTime?> PostBuildModifiedOn { get; }

        IDatabaseOptionFacade<Project> ProjectVersion { get; }

        void CreateStream(Stream stream);

        void DeleteQuantaBEntries(Stream stream);

        void DeleteStreamDimensionEntries(Stream stream);

        void DeleteStreamEntry(Stream stream);

        void DeleteStreamMeasureEntries(Stream stream);

        void FillStreamDimensionEntries(Stream stream, IEnumerable<Dimension> dimensions);

        void FillStreamMeasureEntries(Stream stream, IEnumerable<Measure> measures);

        /// <summary>
        /// Unlike the other option facades, this one is obtained per item ID through a method
        /// rather than a property.
        /// </summary>
        IDatabaseOptionFacade<int?> LatestRealTimeSequence(int itemID);

        void UpdateStreamName(Stream stream);

        void UpdateStreamsSortOrder(IEnumerable<Stream> streams);
    }
}
