/*
 * Reads and writes next-gen settings kept per integer database ID: build version, ETL type,
 * permissions and modification times.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Constants;

namespace Dorlavex.Master.BuiltDatabase
{
    public interface INextGenDatabaseIntegrationService
    {
        void AddNextGenPermissionsToDatabase(int databaseID);

        void DeleteNextGenBuildVersion(int databaseID);

        /// <summary>
        /// Returns a nullable DateTime, so an absent time comes back as null.
        /// </summary>
        DateTime? GetModifiedOn(int databaseID);

        /// <summary>
        /// Returns Maybe&lt;long&gt; from CSharpFunctionalExtensions, so a missing version is an
        /// empty Maybe rather than a sentinel number.
        /// </summary>
        Maybe<long> GetNextGenBuildVersion(int databaseID);

        NextGenETLType GetNextGenETLType(int databaseID);

        DateTime? GetPostBuildModifiedOn(int databaseID);

        void SetNextGenBuildVersion(int databaseID, long version);

        void SetNextGenETLType(int databaseID, NextGenETLType nextGenETLType);
    }
}
