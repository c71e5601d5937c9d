/*
 * Keeps an item log's upload-session parts as S3 objects named "{index}.psv" under a prefix from
 * the part key prefix resolver. Beside them sit a "metadata.json" object with per-part MD5 and
 * ETag plus version data, and a "columns.json" column definition. StorePart, DeletePart and
 * ListParts each read the current metadata, change it and write it back; a failed metadata write
 * is logged and swallowed. With part file versioning enabled, Prepare starts a session: it stamps
 * a new parts version, copies parts from an earlier version's prefix and writes adjusted metadata.
 * SyncUploadEnd closes the session. Entity fields are set on tracked objects, but nothing here
 * calls SaveChanges.
 */
using Amazon;
using Amazon.Runtime.Internal.Util;
using Amazon.S3;
using Amazon.S3.Model;
using Ionic.Zip;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.AWS.S3;
using Dorlavex.Master.Contexts.Item.Storage.Utilities;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared;
using Shared.DateTimeProvider;
using Shared.Exceptions;
using Shared.Validation;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Dorlavex.Master.Contexts.Item.Storage
{
    internal class S3ItemSessionPartStorage : AbstractS3Storage, IItemSessionPartStorage
    {
        /// <summary>
        /// The item log passed in fixes the session, and every public operation keys its S3 objects
        /// from it.
        /// </summary>
        public S3ItemSessionPartStorage(
            RegionEndpoint region,
            string bucketName,
            IS3ClientFactory amazonClientFactory,
            EFItemLog itemLog,
            IDbSet<EFItemUploadSession> itemUploadSessions,
            IPartKeyPrefixResolver partKeyPrefixResolver,
            IDateTimeProvider dateTimeProvider,
            bool isPartFileVersioningEnabled) : base(region, bucketName, amazonClientFactory, partKeyPrefixResolver)
        {
            ItemLog = itemLog;
            ItemUploadSessions = itemUploadSessions;
            DateTimeProvider = dateTimeProvider;
            IsPartFileVersioningEnabled = isPartFileVersioningEnabled;
        }

        private EFItemLog ItemLog { get; }

        private IDbSet<EFItemUploadSession> ItemUploadSessions { get; }

        private IDateTimeProvider DateTimeProvider { get; }

        private bool IsPartFileVersioningEnabled { get; }

        public void DeletePart(int partIndex)
        {
            // The object is deleted first. The metadata entry is rewritten afterwards, and only
            // when an entry existed.
            S3.DeleteObject(BucketName, GetPartKey(ItemLog, partIndex));

            // update metadata
            var metadata = GetCurrentItemPartsMetadata(ItemLog);

            if (!metadata.RemoveForPart(partIndex))
            {
                // no metadata for part
                return;
            }
            UpdateItemPartsMetadata(ItemLog, metadata);
        }

        public void DeleteParts()
        {
            DeleteParts(ItemLog);
        }

        public bool DoesFileExistForPart(int partIndex)
        {
            var objectKey = GetPartKey(ItemLog, partIndex);

            // Existence is checked through an object metadata lookup, without downloading the
            // part.
            return S3.DoesObjectMetadataExist(BucketName, objectKey);
        }

        public Stream GetPart(int partIndex)
        {
            var objectKey = GetPartKey(ItemLog, partIndex);

            return S3.GetObjectStream(BucketName, objectKey);
        }

        public IList<ItemPartMetadata> ListParts()
        {
            return ListParts(ItemLog);
        }

        public void StorePart(int partIndex, Stream stream, FileType inputType = FileType.Binary)
        {
            // Non-binary input is read as a zip archive, and only its first entry is stored. An
            // empty archive makes First throw.
            var fileStream = inputType == FileType.Binary ?
                stream :
                ZipFile.Read(stream).Entries.First().OpenReader();
            var objectKey = GetPartKey(ItemLog, partIndex);

            // The MD5 stream hashes the bytes while S3 reads them, and it needs the source length
            // up front.
            using (var md5Stream = new MD5Stream(fileStream, null, fileStream.Length))
            {
                var response = S3.PutObject(BucketName, objectKey, md5Stream);
                md5Stream.Close();

                // calculate hash after close
                var hash = BitConverter.ToString(md5Stream.CalculatedHash).Replace("-", string.Empty).ToLower();

                // update metadata
                UpdateSinglePartMetadata(partIndex, new S3PartMetadata { ContentMD5 = hash, ETag = response.ETag });
            }
        }

        public void StoreSessionColumns(IEnumerable<ColumnDto> sessionColumns)
        {
            // Validation throws before anything is written, so invalid columns never reach S3.
            SessionColumnsValidator.Validate(ItemLog.ItemID, sessionColumns);

            var productionKey = GetColumnDefinitionsKey(ItemLog);
            var distinctColumns = sessionColumns.OrderBy(c => c.Sequence).Cast<IColumnContract>();

            var contents = Newtonsoft.Json.JsonConvert.SerializeObject(distinctColumns,
                Shared.InterfaceContractResolver.NewSerializerSetting(typeof(IColumnContract)));

            // Any earlier column definitions at this key are overwritten.
            S3.PutObject(BucketName, productionKey, contents);
        }

        /// <summary>
        /// Without versioning, parts stay at one prefix and nothing needs preparing. With
        /// versioning, this must run before parts are stored, since it sets the version that later
        /// keys depend on.
        /// </summary>
        public void Prepare()
        {
            if (!IsPartFileVersioningEnabled)
            {
                return;
            }

            var item = ItemLog.Item;

            // EFItemLog.PartsVersion represents the part version of the 
            // the session. It is only being set when part file versioning
            // is enabled, and only at the beginning of every session.
            // The "parts version" in itself is just the timestamp of the session's 
            // start UTC date.
            var partsVersion = DateTimeProvider.GetUnixTimeMilliseconds();
            ItemLog.PartsVersion = partsVersion;
            // SingleOrDefault throws if more than one upload session points at this item log.
            var itemUploadSession = ItemUploadSessions.SingleOrDefault(itemSession => itemSession.ItemLogID == ItemLog.ID);
            if (itemUploadSession != null)
            {
                itemUploadSession.PartsVersion = partsVersion;
            }

            // The source version decides which earlier prefix seeds the new session, so the upload
            // does not start empty.
            var versionToCopy = GetPartsVersionToCopy(item);

            Prefix sourcePrefix;
            sourcePrefix = PartKeyPrefixResolver.GetPrefixForVersion(item, versionToCopy);

            var destinationPrefix = PartKeyPrefixResolver.GetPrefixForVersion(item, partsVersion);

            // Copy all of the parts from the source version to the new version.
            var allParts = ListAllObjects(BucketName, (string)sourcePrefix)
                .Where(obj => !obj.Key.EndsWith("metadata.json"));

            var nextVersionETagsLookup = new ConcurrentDictionary<string, string>();
            // Copies run concurrently, which is why the ETag lookup is a ConcurrentDictionary. The
            // key is the file name before its first dot, so "12.psv" is stored under "12".
            Parallel.ForEach(allParts, objectToCopy =>
            {
                string partFileName = objectToCopy.Key.Split('/').Last();
                var response = S3.CopyObject(BucketName, objectToCopy.Key, $"{destinationPrefix}{partFileName}");

                // Keep track of the generated ETag per part, by key. This information
                // is used when building the (new) metadata, since copying creates
                // a new object, and the ETag is regenerated.
                string partIndex = partFileName.Split('.').First();
                nextVersionETagsLookup[partIndex] = response.ETag;
            });

            // Create & Update metadata with the latest info.
            // Essentially, we're copying the metadata from the previous version we used
            // as the source for copying parts over, and writing it at the new location,
            // overwriting any potential information that was stored there.
            var metadata = GetItemPartsMetadata(
                $"{sourcePrefix}{"metadata.json"}",
                item.ID);

            // Copying the ETags to the updated metadata
            foreach (var part in metadata.Parts)
            {
                // A part with no copied object keeps the ETag from the source metadata.
                if (nextVersionETagsLookup.TryGetValue(part.Key, out var latestETag))
                {
                    part.Value.ETag = latestETag;
                }
            }

            // The new session has not finished uploading, so its end moment is cleared.
            // ReferenceVersion records which version it was seeded from.
            metadata.UploadEndMoment = null;

            metadata.ReferenceVersion = versionToCopy;
            UpdateItemPartsMetadata(ItemLog, metadata);
        }

        // Marks the end of the upload for the session's parts and records
        // the session's parts version as the last completed one for the item.
        public void SyncUploadEnd()
        {
            var metadata = GetCurrentItemPartsMetadata(ItemLog);
            metadata.UploadEndMoment = DateTimeProvider.GetDateTimeUtcNow();
            UpdateItemPartsMetadata(ItemLog, metadata);

            // This sets a field on the tracked item entity, so it is persisted only when the
            // caller saves changes.
            ItemLog.Item.LastCompletedPartsVersion = ItemLog.PartsVersion;
        }

        internal S3ItemPartsMetadata GetCurrentItemPartsMetadata(EFItemLog itemLog)
        {
            var partMetadataKey = GetPartMetadataKey(itemLog);

            return GetItemPartsMetadata(partMetadataKey, itemLog.ItemID);
        }

        internal void UpdateItemPartsMetadata(EFItemLog itemLog, S3ItemPartsMetadata metadata)
        {
            var partMetadataKey = GetPartMetadataKey(itemLog);

            // A failed write is logged and not rethrown. The earlier metadata object, if any,
            // stays in place, and the S3 part changes already made stand.
            try
            {
                S3.PutObject(BucketName, partMetadataKey, Newtonsoft.Json.JsonConvert.SerializeObject(metadata), null);
            }
            catch (Exception ex)
            {
                S3ItemSessionPartStorage.Logger.Error(ex, $"Error updating part metadata for item: {itemLog.ItemID}, process will continue.");
            }
        }

        /// <summary>
        /// The metadata is rebuilt from the objects actually present, so entries for parts no
        /// longer in S3 drop out.
        /// </summary>
        private IList<ItemPartMetadata> ListParts(EFItemLog itemLog)
        {
            var parts = new List<ItemPartMetadata>();
            var metadata = GetCurrentItemPartsMetadata(itemLog);
            var updatedMetadata = new S3ItemPartsMetadata
            {
                ReferenceVersion = metadata.ReferenceVersion,
                UploadEndMoment = metadata.UploadEndMoment
            };

            foreach (var s3Object in GetObjectsUnderItem(itemLog))
            {
                var partFileName = s3Object.Key.Split('/').Last();
                // Names whose first segment is not a number, such as "metadata.json" or
                // "columns.json", are skipped.
                if (!int.TryParse(partFileName.Split('.').First(), out var partIndex))
                {
                    continue;
                }

                // Example: "007.psv" parses to 7, but it is not equal to "7.psv", so it is
                // skipped; likewise "7.psv.bak".
                if (partFileName != $"{partIndex}.psv")
                {
                    continue;
                }

                var partMetadata = metadata.GetForPart(partIndex);
                // Stored metadata is reused only if its hash is present and its ETag still matches
                // the object. Otherwise the part is downloaded and hashed again.
                if (partMetadata == null || partMetadata.ContentMD5 == null || partMetadata.ETag != s3Object.ETag)
                {
                    // calculate is expensive
                    partMetadata = new S3PartMetadata
                    {
                        ContentMD5 = GetPartMD5(s3Object.Key),
                        ETag = s3Object.ETag
                    };
                }

                updatedMetadata.AddForPart(partIndex, partMetadata);
                parts.Add(new ItemPart
                {
                    ItemID = itemLog.ItemID,
                    Index = partIndex,
                    Md5 = partMetadata?.ContentMD5,
                    Size = s3Object.Size,
                    LastModified = s3Object.LastModified.ToUniversalTime()
                });
            }

            // The rebuilt metadata is written back even when nothing changed.
            UpdateItemPartsMetadata(itemLog, updatedMetadata);
            // S3 lists keys in byte order, where "10.psv" comes before "2.psv", so the parts are
            // sorted by numeric index here.
            return parts.OrderBy(p => p.Index).ToList();
        }

        private void UpdateSinglePartMetadata(int partIndex, S3PartMetadata partMetadata)
        {
            // This is a read-modify-write cycle, so the other parts' entries are kept.
            var metadata = GetCurrentItemPartsMetadata(ItemLog);
            metadata.AddOrReplaceForPart(partIndex, partMetadata);
            UpdateItemPartsMetadata(ItemLog, metadata);
        }
        /// <summary>
        /// Gets the parts version to copy.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The (numeric) part version to copy.</returns>
        private long? GetPartsVersionToCopy(EFItem item)
        {
            // Example: LastCompleted 100 and Current 200 gives 200; LastCompleted 300 and Current
            // 200 gives 300; a null Current gives LastCompleted.
            if (item.LastCompletedPartsVersion != null)
            {
                if (item.CurrentPartsVersion != null &&
                    item.LastCompletedPartsVersion < item.CurrentPartsVersion)
                {
                    return item.CurrentPartsVersion;
                }

                return item.LastCompletedPartsVersion;
            }

            // If we don't have a last completed session version, we fetch
            // the parts version of the latest other session and use it as
            // the "base" for our upload (i.e. we don't start from scratch),
            // but only if that session's upload has been finished. Otherwise
            // we return the currently latest version of data.
            long? unfinishedSessionVersion = item.ItemLogs
                .Where(itemLog => itemLog.ID != ItemLog.ID)
                .OrderByDescending(log => log.StartDate)
                .FirstOrDefault()?.PartsVersion;

            // Example: the latest other log has version 500 and its metadata carries an end
            // moment, so 500 is used. If the other log's metadata has no end moment, or that log
            // has no version, the result is CurrentPartsVersion, which may be null.
            if (unfinishedSessionVersion != null)
            {
                var partMetadataKey = GetPartMetadataKey(item, unfinishedSessionVersion);

                if (GetItemPartsMetadata(partMetadataKey, item.ID).UploadEndMoment != null)
                {
                    return unfinishedSessionVersion;
                }
            }

            return item.CurrentPartsVersion;
        }

        private void DeleteParts(EFItemLog itemLog)
        {
            // The prefix here comes from GetClassicPartsPrefix, not the session prefix used by
            // GetPartKey, so which objects are removed depends on the resolver.
            var itemSessionPartsPrefix = PartKeyPrefixResolver.GetClassicPartsPrefix(itemLog);

            S3.DeleteAllObjectsWithKeyPrefix(BucketName, itemSessionPartsPrefix);
        }

        private IEnumerable<S3Object> GetObjectsUnderItem(EFItemLog itemLog)
        {
            var itemBucketKey = GetKeyPrefixUpToItem(itemLog);

            return ListAllObjects(BucketName, itemBucketKey);
        }

        private IEnumerable<S3Object> ListAllObjects(string bucketName, string key)
        {
            // The "/" delimiter is passed to the listing, together with the key prefix.
            return S3.ListObjectsAllPages(bucketName, key, "/");
        }

        private string GetKeyPrefixUpToItem(EFItemLog itemLog)
        {
            var bucketPrefix = PartKeyPrefixResolver.GetItemSessionPartsPrefix(itemLog);

            return bucketPrefix;
        }

        private string GetPartKey(EFItemLog itemLog, int partIndex)
        {
            return $"{GetKeyPrefixUpToItem(itemLog)}{partIndex}.psv";
        }

        private string GetPartMetadataKey(EFItemLog itemLog)
        {
            return GetKeyPrefixUpToItem(itemLog) + "metadata.json";
        }

        private string GetPartMetadataKey(EFItem item, long? version)
        {
            var itemBucketPrefix = PartKeyPrefixResolver.GetPrefixForVersion(item, version);

            return $"{itemBucketPrefix}{"metadata.json"}";
        }

        /// <summary>
        /// Gets the key of the object (file) used to store the
        /// columns for the associated item.
        /// </summary>
        private string GetColumnDefinitionsKey(EFItemLog itemLog)
        {
            return GetKeyPrefixUpToItem(itemLog) + "columns.json";
        }

        private string GetPartMD5(string partKey)
        {
            using (var stream = S3.GetObjectStream(BucketName, partKey))
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
            }
        }
    }

    /// <summary>
    /// Every column is checked, and all errors are reported in one NotValidException. A column is
    /// compared only with earlier ones, so for example sequences 1, 2, 2, 2 give two Sequence
    /// errors. Names are trimmed and compared case-insensitively, so " Id" and "ID" clash; a null
    /// name throws on Trim.
    /// </summary>
    internal static class SessionColumnsValidator
    {
        public static void Validate(int itemID, IEnumerable<ColumnDto> sessionColumns)
        {
            List<Message> errors = new List<Message>();
            List<ColumnDto> distincts = new List<ColumnDto>();

            foreach (var column in sessionColumns)
            {
                if (distincts.Any(c => c.Name.Trim().Equals(column.Name.Trim(), StringComparison.OrdinalIgnoreCase)))
                {
                    errors.Add(new Message($"{nameof(column.Name)}", $"NOT_UNIQUE:{column.Name}"));
                }

                if (distincts.Any(c => c.Sequence == column.Sequence))
                {
                    errors.Add(new Message($"{nameof(column.Sequence)}", $"NOT_UNIQUE:{column.Sequence}"));
                }

                errors.AddRange(ValidationUtilities.GetValidationMessages(column));

                distincts.Add(column);
            }

            if (errors.Count > 0)
            {
                throw new NotValidException(new Report($"Columns", $"{itemID}", errors));
            }
        }
    }
}
