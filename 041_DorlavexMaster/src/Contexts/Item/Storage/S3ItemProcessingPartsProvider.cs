/*
 * Reads one stored item version's processing data from S3. That data is the numbered part files
 * "{index}.psv" plus "metadata.json" and "columns.json". Every key is the version prefix from
 * PartKeyPrefixResolver with a file name appended. Reads therefore find objects only if they were
 * written under the same resolver prefix. Parsing of metadata and column definitions is left to
 * the base class. ListParts lists the objects under the prefix and keeps only exact part file
 * names, ordered by their index.
 */
using Dorlavex.Master.AWS.S3;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions;

namespace Dorlavex.Master.Contexts.Item.Storage
{
    internal class S3ItemProcessingPartsProvider : AbstractS3Storage, IItemProcessingPartsProvider
    {

        public S3ItemProcessingPartsProvider(RegionEndpoint region, string bucketName, IS3ClientFactory amazonClientFactory, IPartKeyPrefixResolver partKeyPrefixResolver) : base(region, bucketName, amazonClientFactory, partKeyPrefixResolver) { }

        public Stream GetPart(IItemEntity item, long? version, int partIndex)
        {
            string key = GetPartKey(item, version, partIndex);
            return S3.GetObjectStream(BucketName, key);
        }

        public IList<ItemPartMetadata> ListParts(IItemEntity item, long? version)
        {
            List<ItemPartMetadata> parts = new List<ItemPartMetadata>();
            foreach (var objectUnderVersionKeyPrefix in GetObjectsUnderVersion(item, version))
            {
                // The file name is the last key segment, e.g. ".../3/12.psv" gives "12.psv".
                string fileName = objectUnderVersionKeyPrefix.Key.Split('/').Last();
                // The text before the first dot must be an integer; "metadata.json" and
                // "columns.json" are skipped here.
                if (!int.TryParse(fileName.Split('.').First(), out var partIndex))
                    continue;
                // Requires the exact canonical name: "03.psv" parses to 3 but differs from
                // "3.psv", and "3.psv.bak" or "3.txt" are rejected too.
                if (fileName != $"{partIndex}.psv")
                    continue;
                // LastModified is converted to UTC so callers compare times without depending on
                // the local zone.
                parts.Add(new ItemPartMetadata
                {
                    ItemID = item.ID,
                    Index = partIndex,
                    Size = objectUnderVersionKeyPrefix.Size,
                    LastModified = objectUnderVersionKeyPrefix.LastModified.ToUniversalTime()
                });
            }
            // S3 lists keys in lexicographic order, which puts "10.psv" before "2.psv"; sorting by
            // the parsed index restores numeric order.
            return parts.OrderBy(p => p.Index).ToList();
        }

        public Maybe<IItemPartsMetadata> GetItemPartsMetadata(IItemEntity item, long? version)
        {
            string key = GetPartMetadataKey(item, version);
            // Passes the item ID along with the key so the base class can build metadata for this
            // item.
            return base.GetItemPartsMetadata(key, item.ID);
        }

        public Maybe<IReadOnlyList<IColumnContract>> GetColumnDefinitions(IItemEntity item, long? version)
        {
            string key = GetColumnDefinitionsKey(item, version);
            return GetColumnDefinitions(key);
        }

        private IEnumerable<Amazon.S3.Model.S3Object> GetObjectsUnderVersion(IItemEntity item, long? version)
        {
            // A null prefix from the resolver is replaced with an empty string before listing.
            return S3.ListObjectsAllPages(BucketName, GetKeyPrefixUpToVersion(item, version) ?? string.Empty, "/");
        }

        private string GetKeyPrefixUpToVersion(IItemEntity item, long? version)
        {
            return PartKeyPrefixResolver.GetPrefixForVersion(item, version);
        }

        /// <summary>
        /// For a version prefix P, part 4 is stored at "P4.psv", next to "Pmetadata.json" and
        /// "Pcolumns.json".
        /// </summary>
        private string GetPartKey(IItemEntity item, long? version, int partIndex)
        {
            return $"{GetKeyPrefixUpToVersion(item, version)}{partIndex}.psv";
        }

        private string GetPartMetadataKey(IItemEntity item, long? version)
        {
            return $"{GetKeyPrefixUpToVersion(item, version)}metadata.json";
        }

        private string GetColumnDefinitionsKey(IItemEntity item, long? version)
        {
            return $"{GetKeyPrefixUpToVersion(item, version)}columns.json";
        }
    }
}
