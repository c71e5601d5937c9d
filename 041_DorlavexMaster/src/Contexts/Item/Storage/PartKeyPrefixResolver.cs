/*
 * Builds S3 key prefixes for item parts as <base path>/<organisation ID>/sources/<source
 * ID>/items/<item ID>/. A version segment is appended only when part versioning is enabled.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.Contexts.Item.Storage
{
	internal class PartKeyPrefixResolver: IPartKeyPrefixResolver
	{
		public PartKeyPrefixResolver(string basePath, Guid organisationUUID, bool isPartVersioningEnabled)
		{
			BasePath = basePath;
			OrganisationUUID = organisationUUID;
			IsPartVersioningEnabled = isPartVersioningEnabled;
		}

		public Prefix Base => $"{BasePath}/{OrganisationUUID}/";

		private string BasePath { get; }
		
		private Guid OrganisationUUID { get; }
		
		private bool IsPartVersioningEnabled { get; }

		public Prefix GetClassicPartsPrefix(EFItemLog itemLog)
		{
			var item = itemLog.Item;
			// The cast selects the IItemEntity overload, so classic prefixes never carry a version
			// segment.
			return GetClassicPartsPrefix((IItemEntity)item);
		}

		public Prefix GetClassicPartsPrefix(IItemEntity item)
		{
			return GetPrefixUpToItem(item);
		}
		
		public Prefix GetItemSessionPartsPrefix(EFItemLog itemLog)
		{
			var item = itemLog.Item;

			if (!IsPartVersioningEnabled)
				return GetPrefixUpToItem(item);

			// For example, source 3, item 12 and PartsVersion 5 give Base +
			// "sources/3/items/12/5/".
			return
				GetPrefixUpToItem(item) /
				itemLog.PartsVersion; // Resets the folder to empty for each version.
		}
		
		public Prefix GetPrefixForVersion(IItemEntity item, long? version)
		{
			if (!IsPartVersioningEnabled)
				return GetPrefixUpToItem(item);

			// A null version converts to an empty Prefix, and the / operator trims back to the
			// item prefix, so even with versioning on the result is the unversioned path.
			return
				GetPrefixUpToItem(item) /
				version;
		}

		private Prefix GetPrefixUpToSource(int sourceID) =>
										Base /
										GetSourceSegment(sourceID);

		private Prefix GetPrefixUpToItem(IItemEntity item) =>
										GetPrefixUpToSource(item.SourceID) /
										GetItemSegment(item.ID);

		private Prefix GetSourceSegment(int sourceID) => $"sources/{sourceID}";

		private Prefix GetItemSegment(int itemID) => $"items/{itemID}";
	}
}
