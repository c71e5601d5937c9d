/*
 * Stores and fetches sync log files as objects in an S3 bucket, each keyed under a
 * per-organisation prefix built from the base path and organisation UUID. The constructor
 * validates its settings and checks that the bucket exists, so a constructed instance points at a
 * bucket that existed when it was built. Storing writes the log text as the object body and the
 * source name as object metadata; retrieving returns that name with the object's stream, or null
 * when the object is absent. Purging deletes every object under the organisation's prefix.
 */
using System;
using System.Collections.Generic;
using Amazon;
using Amazon.S3.Model;
using Shared.Time;
using Dorlavex.Master.AWS.S3;
using Dorlavex.Sync.Entities;
using Shared.DateTimeProvider;

namespace Dorlavex.Master.Contexts.SourceLog.Storage
{
    public class S3SyncLogStorage : ISyncLogStorage
    {
        private const string SYNC_SOURCE_NAME_METADATA = "sync-log-source-name";
        private S3Facade S3 { get; }
        private string BucketName { get; }
        private string BasePath { get; }
        private Guid OrganisationUUID { get; }
        private IDateTimeProvider DateTimeProvider { get; }

        /// <summary>
        /// Example: base path logs and organisation UUID U give keys logs/U/syncLogFiles/ followed
        /// by the partial key; store, retrieve and purge all go through this prefix.
        /// </summary>
        private string SyncLogFileKeyPrefix => $"{BasePath}/{OrganisationUUID}/syncLogFiles/";

        public S3SyncLogStorage(
            RegionEndpoint region,
            string bucketName,
            string basePath,
            Guid organisationUUID,
            IS3ClientFactory amazonClientFactory,
            IDateTimeProvider dateTimeProvider)
        {
            if (region == null)
            {
                throw new ArgumentNullException(nameof(region));
            }
            // RegionEndpoint.GetBySystemName, as called by the factory, yields a region whose
            // display name is Unknown for an unrecognised name; rejecting it here fails before any
            // S3 call.
            if (region.DisplayName.Equals("Unknown"))
            {
                throw new ArgumentException("Region is unknown");
            }
            if (string.IsNullOrWhiteSpace(bucketName))
            {
                throw new ArgumentNullException(nameof(bucketName));
            }
            if (string.IsNullOrWhiteSpace(basePath))
            {
                throw new ArgumentNullException(nameof(basePath));
            }

            S3 = new S3Facade(amazonClientFactory.GetS3(region), new SystemClock());
            BucketName = bucketName;
            BasePath = basePath;
            OrganisationUUID = organisationUUID;
            DateTimeProvider = dateTimeProvider;

            // This check calls S3 during construction, so each storage creation makes a network
            // call and throws LogStorageException when the bucket is missing.
            if (!S3.DoesS3BucketExist(BucketName))
            {
                throw new LogStorageException("S3 Bucket does not exist. Bucket name: " + BucketName);
            }
        }

        public void PurgeAllSyncLogFiles()
        {
            S3.DeleteAllObjectsWithKeyPrefix(BucketName, SyncLogFileKeyPrefix);
        }

        public void StoreSyncLogFile(EFSourceLog sourceLog, string entries, string partialStorageKey)
        {
            var metadata = new Dictionary<string, string>
            {
                { SYNC_SOURCE_NAME_METADATA, sourceLog.Source.Name }
            };
            // The full key is the organisation prefix plus the caller's partial key; retrieval
            // must be given the same partial key to find the file.
            S3.PutObject(BucketName, SyncLogFileKeyPrefix + partialStorageKey, entries, metadata);
        }

        public SyncLogFileData RetrieveSyncLogFile(string syncLogFileKey)
        {
            // A missing object returns null here, before GetObject is ever called.
            if (!S3.DoesObjectMetadataExist(BucketName, SyncLogFileKeyPrefix + syncLogFileKey))
            {
                return null;
            }

            var file = S3.GetObject(BucketName, SyncLogFileKeyPrefix + syncLogFileKey);
            if (file == null)
            {
                return null;
            }

            // FileName is the source name taken from metadata, not the key; Content is the
            // response stream, which the caller reads and disposes.
            return new SyncLogFileData
            {
                FileName = file.Metadata[SYNC_SOURCE_NAME_METADATA],
                Content = file.ResponseStream
            };
        }
    }
}
