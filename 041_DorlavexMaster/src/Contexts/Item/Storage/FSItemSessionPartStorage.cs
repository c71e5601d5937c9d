/*
 * Stores and reads one item's parts on local disk under <sync files location>/<source
 * name>/Current. Parts are named <item name>.<index>.psv, and column definitions go in <item
 * name>._columns_.json. Reading, listing, deleting and storing columns work on these paths.
 * Writing a part and checking a part's existence throw NotSupportedException, and Prepare and
 * SyncUploadEnd do nothing. Deletion also removes each part's MD5 side file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.App;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.Entities;
using Shared.Hashing;

namespace Dorlavex.Master.Contexts.Item.Storage
{
	internal class FSItemSessionPartStorage : IItemSessionPartStorage
	{
		public FSItemSessionPartStorage(ISyncFilesLocationProvider syncFilesLocationProvider, IItemEntity item)
		{
			SyncFilesLocationProvider = syncFilesLocationProvider ?? throw new ArgumentNullException(nameof(syncFilesLocationProvider));
			Item = item;
		}

		private ISyncFilesLocationProvider SyncFilesLocationProvider { get; }

		private IItemEntity Item { get; }

		public void DeletePart(int partIndex)
		{
			var filePath = GetPartFilePath(Item, partIndex);

			if (File.Exists(filePath))
				File.Delete(filePath);
			
			// This runs even when the part file was absent, so a leftover MD5 side file is still
			// cleared.
			MD5Utilities.DeleteMD5File(filePath);
		}
		
		public void DeleteParts()
		{
			// Removes each file that GetCurrentFileParts returns for this item, together with that
			// file's MD5 side file.
			var files = Utilities.FileSystemIOUtils.GetCurrentFileParts(Item.Name, GetCurrentDirectoryPath(Item.Source.Name));
			foreach (var file in files)
			{
				file.Delete();
				MD5Utilities.DeleteMD5File(file.FullName);
			}
		}

		public bool DoesFileExistForPart(int partIndex)
		{
			throw new NotSupportedException();
		}
		
		public string GetCurrentDirectoryPath(string sourceName)
		{
			return Path.Combine(GetSourceDirectoryPath(sourceName), "Current");
		}

		public Stream GetPart(int partIndex)
		{
			var fileName = GetPartFilePath(Item, partIndex);

			// A missing file becomes PartNotFoundException carrying the full path; for item
			// "Sales", part 2, the message names .../Current/Sales.2.psv.
			if (File.Exists(fileName))
				return File.OpenRead(fileName);

			throw new PartNotFoundException($"Cannot find part: {fileName}");
		}

		public IList<ItemPartMetadata> ListParts()
		{
			var itemParts = new ConcurrentBag<ItemPartMetadata>();
			
			// Files are hashed in parallel, so results collect in a thread-safe bag in no set
			// order. Sorting by Index afterwards returns them in ascending part order.
			Parallel.ForEach(
				Utilities.FileSystemIOUtils.GetCurrentFileParts(Item.Name, GetCurrentDirectoryPath(Item.Source.Name)),
				file =>
				{
					var index = Utilities.PartFileNameUtilities.GetPartIndex(file.Name);
					itemParts.Add(
						new ItemPartMetadata()
						{
							ItemID = Item.ID,
							Index = index,
							Md5 = MD5Utilities.GetMd5(file.FullName, true),
							Size = file.Length,
							LastModified = file.LastWriteTime.ToUniversalTime()
						});
				});

			return itemParts.OrderBy(p => p.Index).ToList();
		}
		
		public void StorePart(int partIndex, Stream stream, FileType fileType = FileType.Psv)
		{
			throw new NotSupportedException();
		}

		public void StoreSessionColumns(IEnumerable<ColumnDto> sessionColumns)
		{
			// If validation throws, nothing has touched the disk yet, so no directory or file is
			// created.
			SessionColumnsValidator.Validate(Item.ID, sessionColumns);

			var directoryPath = GetCurrentDirectoryPath(Item.Source.Name);

			if (!Directory.Exists(directoryPath))
				Directory.CreateDirectory(directoryPath);

			// Columns are written ordered by Sequence, serialised through the IColumnContract
			// resolver, and replace any earlier definitions file. GetColumnDefinitions reads them
			// back as ColumnDto.
			IEnumerable<IColumnContract> columnsAsContracts = sessionColumns
				.OrderBy(c => c.Sequence);

			File.WriteAllText(GetColumnDefinitionsFilePath(), JsonConvert.SerializeObject(columnsAsContracts, Shared.InterfaceContractResolver.NewSerializerSetting(typeof(IColumnContract))));
		}
		
		public Maybe<IReadOnlyList<IColumnContract>> GetColumnDefinitions()
		{
			var definitionsFilePath = GetColumnDefinitionsFilePath();

			// A missing definitions file is reported as None, not as an error.
			if (!File.Exists(definitionsFilePath))
				return Maybe.None;

			var json = File.ReadAllText(definitionsFilePath);

			return Maybe<IReadOnlyList<IColumnContract>>.From(JsonConvert.DeserializeObject<List<ColumnDto>>(json));
		}

		public void Prepare()
		{

		}

		public void SyncUploadEnd()
		{

		}

		private string GetPartFilePath(IItemEntity item, int partIndex)
		{
			var directoryPath = GetCurrentDirectoryPath(item.Source.Name);
			// Item "Sales" with part 4 gives "Sales.4.psv" inside the Current directory.
			var fileName = $"{item.Name}.{partIndex}.psv";

			return Path.Combine(directoryPath, fileName);
		}

		private string GetColumnDefinitionsFilePath()
		{
			var directoryPath = GetCurrentDirectoryPath(Item.Source.Name);
			var fileName = Item.Name + "._columns_.json";

			return Path.Combine(directoryPath, fileName);
		}

		private string GetSourceDirectoryPath(string sourceName)
		{
			return Path.Combine(SyncFilesLocationProvider.GetSyncFilesLocation(), sourceName);
		}
	}
}
