/*
 * Stores sync configuration files in an S3 bucket, under a key prefix made from the base path and
 * the organisation UUID. The constructor rejects a missing or unknown region, a blank bucket name
 * or base path, and a bucket that does not exist. Storing first sanitises the XML, then uses the
 * lowercase hex MD5 of the sanitised content as the key, so identical content always maps to the
 * same key. The file name, source ID and source name are kept as object metadata. Retrieval reads
 * the file name back from that metadata, and purging deletes every object under the organisation's
 * prefix.
 */
using Dorlavex.Master.AWS.S3;
using Dorlavex.Sync.Entities;
using Shared.Exceptions;
using Shared.Time;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Amazon;

namespace Dorlavex.Master.Contexts.SyncSource.Storage
{
    public class S3SourceStorage : ISourceStorage
    {
        public S3SourceStorage(RegionEndpoint region, string bucketName, string basePath, Guid organisationUUID, IS3ClientFactory amazonClientFactory, ISyncConfigFileSanitiser syncConfigFileSanitiser)
        {
            if (region == null)
            {
                throw new ArgumentNullException(nameof(region));
            }

            // A region that is not recognised still arrives as a non-null endpoint, so its display
            // name is checked as well.
            if (region.DisplayName == "Unknown")
            {
                throw new ArgumentException("Region is unknown.");
            }

            if (string.IsNullOrWhiteSpace(bucketName))
            {
                throw new ArgumentNullException(nameof(bucketName));
            }

            if (string.IsNullOrWhiteSpace(basePath))
            {
                throw new ArgumentNullException(nameof(basePath));
            }

            // The S3 client is created here for the validated region. The bucket check below
            // depends on it.
            S3 = new S3Facade(amazonClientFactory.GetS3(region), new SystemClock());

            BucketName = bucketName;
            BasePath = basePath;
            OrganisationUUID = organisationUUID;
            SyncConfigFileSanitiser = syncConfigFileSanitiser ?? throw new ArgumentNullException(nameof(syncConfigFileSanitiser));

            // Checked in the constructor, so a missing bucket makes construction fail rather than
            // a later store or retrieve call.
            if (! S3.DoesS3BucketExist(BucketName))
                throw new SourceStorageException("S3 bucket does not exist");
        }

        private const string FILE_NAME_METADATA_KEY = "file-name";
        private const string SOURCE_ID_METADATA_KEY = "source-id";
        private const string SOURCE_NAME_METADATA_KEY = "source-name";

        private S3Facade S3 { get; }

        private string BucketName { get; }

        private string BasePath { get; }

        private Guid OrganisationUUID { get; }

        private ISyncConfigFileSanitiser SyncConfigFileSanitiser { get; }

        /// <summary>
        /// Example: base path "sync" gives "sync/&lt;organisation UUID&gt;/syncFiles/". Store,
        /// retrieve and purge all build keys from this prefix, which keeps each organisation's
        /// files apart.
        /// </summary>
        private string SyncConfigFileKeyPrefix => $"{BasePath}/{OrganisationUUID}/syncFiles/";

        public string StoreSyncConfigFile(EFSource source, string fileName, Stream stream)
        {
            // The hash and upload both use the sanitised stream, so the key reflects the content
            // after the listed elements are removed.
            Stream validatedFile = SyncConfigFileSanitiser.Sanitise(stream);
            var newFileMd5 = GetMd5FromStream(validatedFile);

            var metaData = new Dictionary<string, string>
                    {
                        { FILE_NAME_METADATA_KEY, fileName },
                        { SOURCE_ID_METADATA_KEY, source.ID.ToString() },
                        { SOURCE_NAME_METADATA_KEY, source.Name }
                    };

            // Writing content that is already stored reuses its MD5 key and overwrites that object
            // together with its metadata.
            S3.PutObject(BucketName, SyncConfigFileKeyPrefix + newFileMd5, validatedFile, metaData);

            // Callers must keep this hash; it is the key that RetrieveSyncConfigFile expects,
            // without the prefix.
            return newFileMd5;
        }
        public void PurgeAllSyncConfigFiles()
        {
            S3.DeleteAllObjectsWithKeyPrefix(BucketName, SyncConfigFileKeyPrefix);
        }

        public SyncConfigFileData RetrieveSyncConfigFile(string syncConfigFileKey)
        {
            try
            {
                // The caller gets only the key suffix; the organisation prefix is added here.
                var objectRetrieved = S3.GetObject(BucketName, SyncConfigFileKeyPrefix + syncConfigFileKey);
                return new SyncConfigFileData
                {
                    FileName = objectRetrieved.Metadata[FILE_NAME_METADATA_KEY],
                    Content = objectRetrieved.ResponseStream
                };
            }
            catch (ObjectNotFoundException)
            {
                // A missing object is reported as a NotFoundException for SyncConfigFileData
                // rather than as the storage layer's exception.
                throw new NotFoundException(typeof(SyncConfigFileData));
            }
        }

        private string GetMd5FromStream(Stream stream)
        {
            using (var md5 = MD5.Create())
            {
                // Example: hash bytes 0x0A, 0xFF become "0A-FF" from BitConverter, then "0aff"
                // once dashes are removed and the text is lowercased.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
            }
        }
    }
}
