/*
 * Base class for S3-backed item storage. The constructor validates the region and bucket name,
 * then builds an S3Facade from the client factory with a system clock, and refuses to finish
 * unless the bucket exists. Subclasses read JSON objects from that bucket through the shared
 * helpers. Part-metadata reads fall back to an empty set on any failure. Column-definition reads
 * return None only when the object is missing.
 */
using NLog;
using Dorlavex.Master.AWS.S3;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dorlavex.Master.Abstractions;
using CSharpFunctionalExtensions;
using Dorlavex.Sync.CrossRuntime.WebApi;

namespace Dorlavex.Master.Contexts.Item.Storage
{
	internal abstract class AbstractS3Storage
	{
		protected AbstractS3Storage(
			Amazon.RegionEndpoint region,
			string bucketName,
			IS3ClientFactory amazonClientFactory,
			IPartKeyPrefixResolver partKeyPrefixResolver)
		{
			// The checks run in order, so a null region throws before its DisplayName is read. A
			// region whose DisplayName is "Unknown" is rejected, and so is a null, empty or
			// whitespace bucket name.
			if (region == null)
				throw new ArgumentNullException(nameof(region));
			else if (region.DisplayName == "Unknown")
				throw new ArgumentException("region is unknown");
			else if (string.IsNullOrWhiteSpace(bucketName))
				throw new ArgumentNullException(nameof(bucketName));

			S3 = new S3Facade(amazonClientFactory.GetS3(region), new Shared.Time.SystemClock());

			BucketName = bucketName;
			PartKeyPrefixResolver = partKeyPrefixResolver;

			// The bucket-existence check runs inside construction, so creating any instance goes
			// through the facade, and an absent bucket fails with ItemStorageException.
			if (!S3.DoesS3BucketExist(BucketName))
				throw new ItemStorageException("S3 bucket does not exist");

		}

		protected S3Facade S3 { get; }

		protected string BucketName { get; }
		
		protected IPartKeyPrefixResolver PartKeyPrefixResolver { get; }

		protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// No exception leaves this method. A missing object logs a warning. Other S3 access errors
		/// and any other exception log an error. Every failure path then returns empty metadata, so
		/// the caller sees no stored parts.
		/// </summary>
		protected S3ItemPartsMetadata GetItemPartsMetadata(string key, int itemID)
		{
			try
			{
				using var stream = S3.GetObjectStream(BucketName, key);
				using var reader = new StreamReader(stream, Encoding.UTF8);

				return Newtonsoft.Json.JsonConvert.DeserializeObject<S3ItemPartsMetadata>(reader.ReadToEnd());
			}
			catch (S3AccessException ex) when (ex is ObjectNotFoundException)
			{
				Logger.Warn("No part metadata exists for item {item.id}, all metadata will be recalculated.", itemID);
			}
			catch (S3AccessException ex)
			{
				Logger.Error(ex, "S3 access error retrieving part metadata for item: {item.id}, all metadata will be recalculated.", itemID);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Unexpected error retrieving part metadata for item: {item.id}, all metadata will be recalculated.", itemID);
			}

			return EmptyS3ItemPartsMetadata();
		}

		/// <summary>
		/// The column definitions stored under key (written by StoreSessionColumns); none when no
		/// such object exists, as the file-system storage does when its definitions file is absent.
		/// </summary>
		protected Maybe<IReadOnlyList<IColumnContract>> GetColumnDefinitions(string key)
		{
			// Only ObjectNotFoundException is caught here, so other S3 or JSON errors reach the
			// caller, unlike in GetItemPartsMetadata.
			try
			{
				using var stream = S3.GetObjectStream(BucketName, key);
				using var reader = new StreamReader(stream, Encoding.UTF8);

				return Maybe<IReadOnlyList<IColumnContract>>.From(Newtonsoft.Json.JsonConvert.DeserializeObject<List<ColumnDto>>(reader.ReadToEnd()));
			}
			catch (S3AccessException ex) when (ex is ObjectNotFoundException)
			{
				return Maybe.None;
			}
		}

		internal class S3ItemPartsMetadata : IItemPartsMetadata
		{
			/// <summary>
			/// Dictionary entry for the part index (as a string) that can be found on the object with the relevant key.
			/// </summary>
			public Dictionary<string, S3PartMetadata> Parts { get; set; } = new Dictionary<string, S3PartMetadata>();

			public DateTime? UploadEndMoment { get; set; }

			public long? ReferenceVersion { get; set; }

			/// <summary>
			/// Keys are the part index as decimal text, so part 3 lives under "3". A missing entry
			/// returns null instead of throwing.
			/// </summary>
			public S3PartMetadata GetForPart(int partIndex)
			{
				return Parts.TryGetValue(partIndex.ToString(), out var metadata) ? metadata : null;
			}

			public void AddForPart(int partIndex, S3PartMetadata metadata)
			{
				// Dictionary.Add throws if the index already has an entry; AddOrReplaceForPart
				// overwrites instead.
				Parts.Add(partIndex.ToString(), metadata);
			}

			public void AddOrReplaceForPart(int partIndex, S3PartMetadata metadata)
			{
				Parts[partIndex.ToString()] = metadata;
			}

			public bool RemoveForPart(int partIndex)
			{
				return Parts.Remove(partIndex.ToString());
			}
		}

		internal class S3PartMetadata
		{
			public string ContentMD5 { get; set; }
			public string ETag { get; set; }
		}

		protected string GetKeyPrefixUpToSource(int sourceID)
		{
			// For a Base of "root/org/" and source 7, this yields "root/org/sources/7/".
			return $"{PartKeyPrefixResolver.Base}sources/{sourceID}/";
		}

		protected S3ItemPartsMetadata EmptyS3ItemPartsMetadata()
		{
			return new S3ItemPartsMetadata();
		}
	}
}
