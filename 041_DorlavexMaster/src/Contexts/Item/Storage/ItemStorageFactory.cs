/*
 * Chooses between file-system and S3 item storage from the Sync_Storage_Provider setting, read
 * afresh on each call. "FS", an empty string or null select the file-system classes. "S3" selects
 * the S3 classes, configured from the sync S3 settings. Any other value throws ArgumentException
 * naming that value. Three factory methods cover session part storage, processing parts providers
 * and plain part storage. Every S3 variant gets a new key prefix resolver built from the base
 * path, the organisation ID and the part-versioning flag.
 */
using System;
using System.Data.Entity;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.App;
using Dorlavex.Master.AWS.S3;
using Dorlavex.Master.Repositories;
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;
using Shared.DateTimeProvider;

namespace Dorlavex.Master.Contexts.Item.Storage
{
	internal class ItemStorageFactory : IItemStorageFactory
	{
		public ItemStorageFactory(
			IOrganisation organisation,
			Lazy<ISyncFilesLocationProvider> syncFilesLocationProvider,
			ISystemSettingRepository systemSettingsRepository,
			ISyncS3SettingsProvider s3SettingsProvider,
			ISyncFeatureFlagRepository syncFeatureFlagRepository,
			IS3ClientFactory amazonClientFactory,
			ISessionLogCache<EFItemLog> itemLogCache,
			IDbSet<EFItem> items,
			IDbSet<EFItemUploadSession> itemUploadSessions)
		{
			Organisation = organisation;
			SyncFilesLocationProvider = syncFilesLocationProvider;
			SystemSettingsRepository = systemSettingsRepository;
			S3SettingsProvider = s3SettingsProvider;
			SyncFeatureFlagRepository = syncFeatureFlagRepository;
			AmazonClientFactory = amazonClientFactory;
			ItemLogCache = itemLogCache;
			Items = items;
			ItemUploadSessions = itemUploadSessions;
		}

		private Lazy<ISyncFilesLocationProvider> SyncFilesLocationProvider { get; }

		private ISyncS3SettingsProvider S3SettingsProvider { get; }

		private IOrganisation Organisation { get; }

		private ISystemSettingRepository SystemSettingsRepository { get; }

		private ISyncFeatureFlagRepository SyncFeatureFlagRepository { get; }

		private IS3ClientFactory AmazonClientFactory { get; }

		private ISessionLogCache<EFItemLog> ItemLogCache { get; }

		private IDbSet<EFItem> Items { get; }

		private IDbSet<EFItemUploadSession> ItemUploadSessions { get; }

		public IItemSessionPartStorage CreateSessionPartStorage(int itemID)
		{
			// Resolves the item by ID through FindOrThrowNotFound before any storage is chosen.
			var item = Items.FindOrThrowNotFound(itemID);
			return CreateSessionPartStorage(item);
		}
		
		public IItemSessionPartStorage CreateSessionPartStorage(IItemEntity item)
		{
			switch (SystemSettingsRepository.Sync_Storage_Provider)
			{
				// String switch matching is exact and case-sensitive, so "fs" or "S3 " with a
				// trailing space falls to the default branch and throws.
				case "FS":
				case "":
				case null:
					return new FSItemSessionPartStorage(
													SyncFilesLocationProvider.Value,
													item);
				case "S3":
					// S3 settings are fetched on every call, so a changed region, bucket or base
					// path applies to the next storage created.
					var syncS3Settings = S3SettingsProvider.GetSettings();

					// Session storage additionally receives the item's latest log from the cache,
					// the upload-session set, a standard clock and the part-versioning flag, none
					// of which the other S3 variants take.
					return new S3ItemSessionPartStorage(
						Amazon.RegionEndpoint.GetBySystemName(syncS3Settings.Region),
						syncS3Settings.Bucket,
						AmazonClientFactory,
						ItemLogCache.GetLatestLogForEntity(item.ID),
						ItemUploadSessions,
						CreatePartKeyPrefixResolver(syncS3Settings.BasePath),
						StandardDateTimeProvider.INSTANCE,
						SyncFeatureFlagRepository.Feature_PartFileVersioning);

				default:
					throw new ArgumentException(GetUnknownSyncStorageProviderMessage());
			}
		}

		public IItemProcessingPartsProvider CreateProcessingPartsProvider()
		{
			switch (SystemSettingsRepository.Sync_Storage_Provider)
			{
				case "FS":
				case "":
				case null:
					return new FSItemProcessingPartsProvider(
													SyncFilesLocationProvider);
				case "S3":
					var syncS3Settings = S3SettingsProvider.GetSettings();

					return new S3ItemProcessingPartsProvider(
						Amazon.RegionEndpoint.GetBySystemName(syncS3Settings.Region),
						syncS3Settings.Bucket,
						AmazonClientFactory,
						CreatePartKeyPrefixResolver(syncS3Settings.BasePath));

				default:
					throw new ArgumentException(GetUnknownSyncStorageProviderMessage());
			}
		}

		public IItemPartStorage CreatePartStorage()
		{
			switch (SystemSettingsRepository.Sync_Storage_Provider)
			{
				case "FS":
				case "":
				case null:
					return new FSItemPartStorage(
													SyncFilesLocationProvider.Value);
				case "S3":
					var syncS3Settings = S3SettingsProvider.GetSettings();

					return new S3ItemPartStorage(
						Amazon.RegionEndpoint.GetBySystemName(syncS3Settings.Region),
						syncS3Settings.Bucket,
						AmazonClientFactory,
						CreatePartKeyPrefixResolver(syncS3Settings.BasePath));

				default:
					throw new ArgumentException(GetUnknownSyncStorageProviderMessage());
			}
		}

		private IPartKeyPrefixResolver CreatePartKeyPrefixResolver(string basePath)
		{
			// The same versioning flag passed here also goes directly to the S3 session storage,
			// so both see one setting.
			return new PartKeyPrefixResolver(
				basePath,
				Organisation.ID.Value,
				SyncFeatureFlagRepository.Feature_PartFileVersioning);
		}
		
		private string GetUnknownSyncStorageProviderMessage() => "Unknown sync storage provider: " + SystemSettingsRepository.Sync_Storage_Provider + ".";
	}
}
