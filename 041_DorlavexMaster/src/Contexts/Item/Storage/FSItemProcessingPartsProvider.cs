/*
 * Serves processing reads from the file system. Each call builds a fresh FSItemSessionPartStorage
 * for the item and delegates to it. The version argument is ignored everywhere, so every read
 * comes from the item's single Current directory.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.App;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Master.Contexts.Item.Storage
{
	internal class FSItemProcessingPartsProvider: IItemProcessingPartsProvider
	{
		public FSItemProcessingPartsProvider(
			Lazy<ISyncFilesLocationProvider> syncFilesLocationProvider)
		{
			// Kept lazy because Value is read only when a call needs a storage, so constructing
			// this provider does not resolve the location.
			SyncFilesLocationProvider = syncFilesLocationProvider;
		}

		private Lazy<ISyncFilesLocationProvider> SyncFilesLocationProvider { get; }

		public Maybe<IItemPartsMetadata> GetItemPartsMetadata(IItemEntity item, long? version)
		{
			// File-system storage keeps no part metadata, so this always reports none.
			return Maybe.None;
		}

		public Maybe<IReadOnlyList<IColumnContract>> GetColumnDefinitions(IItemEntity item, long? version)
		{
			return new FSItemSessionPartStorage(SyncFilesLocationProvider.Value, item)
				.GetColumnDefinitions();
		}

		public Stream GetPart(IItemEntity item, long? version, int partIndex)
		{
			return new FSItemSessionPartStorage(SyncFilesLocationProvider.Value, item)
				.GetPart(partIndex);
		}

		public IList<ItemPartMetadata> ListParts(IItemEntity item, long? version)
		{
			return new FSItemSessionPartStorage(SyncFilesLocationProvider.Value, item)
				.ListParts();
		}
	}
}
