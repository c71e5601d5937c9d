/*
 * Deletes and lists item part data in an S3 bucket. Keys are laid out as the source prefix from
 * the base class, then "items/{itemID}/", then numbered version folders. Item IDs and versions are
 * found by listing one level down, keeping entries that end in "/" and parsing their names as
 * numbers. Entries that are not numeric are ignored, so they are never deleted by the stale-item
 * cleanup.
 */
using Dorlavex.Sync.Entities;
using System.Linq;
using Amazon;
using Dorlavex.Master.AWS.S3;
using Dorlavex.Master.Abstractions;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts.Item.Storage
{
    internal class S3ItemPartStorage : AbstractS3Storage, IItemPartStorage
    {

        public S3ItemPartStorage(RegionEndpoint region, string bucketName, IS3ClientFactory amazonClientFactory, IPartKeyPrefixResolver partKeyPrefixResolver) : base(region, bucketName, amazonClientFactory, partKeyPrefixResolver) { }

        public void DeleteAllFilesForSource(EFSource source)
        {
            S3.DeleteAllObjectsWithKeyPrefix(BucketName, GetKeyPrefixUpToSource(source.ID));
        }

        public void DeletePartsForItemsThatNoLongerExist(EFSource source)
        {
            List<int> sourceItemIDs = source.Items.Select(i => i.ID).ToList();
            // ToList reads the whole S3 listing before any deletion starts. Example: source items
            // {1, 2} and S3 folders {1, 2, 7} delete only item 7's parts.
            foreach (int itemIDInS3 in GetItemsIDsUnderSource(source).ToList().Except(sourceItemIDs))
            {
                DeleteParts(source.ID, itemIDInS3);
            }
        }

        private IEnumerable<int> GetItemsIDsUnderSource(EFSource source)
        {
            // "42/" becomes 42; "readme.txt" (no slash) and "tmp/" (not an integer) are dropped.
            return S3.ListDirectory(BucketName, GetKeyPrefixUpToSource(source.ID) + "items/")
                .Where(e => e.EndsWith("/"))
                .Select(e => e.Replace("/", ""))
                .Where(i => int.TryParse(i, out var _))
                .Select(int.Parse);
        }

        public void OnSyncStart(EFSource source)
        {
        }

        public IEnumerable<long> ListVersions(EFItem item)
        {
            // Same folder parsing as for items, one level deeper. "1700/" gives 1700, and the Cast
            // unboxes the remaining non-null values.
            return S3.ListDirectory(BucketName, GetKeyPrefixUpToItem(item.SourceID, item.ID))
                .Where(e => e.EndsWith("/"))
                .Select(e => e.Replace("/", string.Empty))
                .Select(d => { return long.TryParse(d, out var v) ? v : (long?)null; })
                .Where(v => v != null)
                .Cast<long>();
        }

        public void DeleteVersion(EFItem item, long? version)
        {
            // The version prefix comes from the resolver, so it deletes exactly the objects the
            // reader side looks up for this version.
            S3.DeleteAllObjectsWithKeyPrefix(BucketName, PartKeyPrefixResolver.GetPrefixForVersion(item, version));
        }

        private void DeleteParts(int sourceID, int itemID)
        {
            S3.DeleteAllObjectsWithKeyPrefix(BucketName, GetKeyPrefixUpToItem(sourceID, itemID));
        }

        /// <summary>
        /// The trailing slash keeps item 5's prefix ".../items/5/" from also matching keys of item
        /// 50.
        /// </summary>
        private string GetKeyPrefixUpToItem(int sourceID, int itemID) { return $"{GetKeyPrefixUpToSource(sourceID)}items/{itemID}/"; }

    }
}
