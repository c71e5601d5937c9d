/*
 * Keeps each source's part files on disk in a folder named after the source, under the location
 * the sync files provider gives, with Current, Diffs and Zips subfolders. OnSyncStart prepares
 * that layout: Current exists, while Diffs and Zips are removed along with anything in them.
 * DeletePartsForItemsThatNoLongerExist prunes Current against the source's item list, and
 * DeleteAllFilesForSource removes the whole source folder. Every path is rebuilt from the provider
 * on each call, so the class holds no other state.
 */
using Dorlavex.Master.App;
using Dorlavex.Sync.Entities;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Dorlavex.Master.Contexts.Item.Storage
{
    internal class FSItemPartStorage : Abstractions.IItemPartStorage
    {
        public FSItemPartStorage(ISyncFilesLocationProvider syncFilesLocationProvider)
        {
            SyncFilesLocationProvider = syncFilesLocationProvider;
        }

        private ISyncFilesLocationProvider SyncFilesLocationProvider { get; }

        public void DeleteAllFilesForSource(EFSource source)
        {
            DeleteSourceDirectory(source.Name);
        }

        public void DeletePartsForItemsThatNoLongerExist(EFSource source)
        {
            // A missing Current folder means there is nothing to prune, so the method returns
            // without error.
            var sourceCurrentDirectory = GetCurrentDirectoryPath(source.Name);
            if (!System.IO.Directory.Exists(sourceCurrentDirectory))
            {
                return;
            }
            var currentItemNames = source.Items.Select(i => i.Name).ToList();
            var sourceCurrentDirectoryFiles = new DirectoryInfo(sourceCurrentDirectory).GetFiles();
            foreach (var fileInfo in sourceCurrentDirectoryFiles)
            {
                // The item name is parsed out of each part file's name, so a part whose item has
                // been removed from the source is deleted.
                var itemName = Utilities.PartFileNameUtilities.GetItemName(fileInfo.Name);
                // List.Contains on strings is ordinal and case-sensitive, so a name that differs
                // only in case counts as missing.
                if (!currentItemNames.Contains(itemName))
                {
                    fileInfo.Delete();
                }
            }
        }

        public void OnSyncStart(EFSource source)
        {
            // Diffs and Zips are created and then deleted straight away, so after this call they
            // do not exist, while Current is kept.
            System.IO.Directory.CreateDirectory(GetCurrentDirectoryPath(source.Name));
            System.IO.Directory.CreateDirectory(GetDiffsDirectoryPath(source.Name));
            System.IO.Directory.CreateDirectory(GetZipsDirectoryPath(source.Name));
            DeleteDiffsDirectory(source.Name);
            DeleteZipsDirectory(source.Name);
        }

        public string GetCurrentDirectoryPath(string sourceName)
        {
            return Path.Combine(GetSourceDirectoryPath(sourceName), "Current");
        }

        /// <summary>
        /// Deleting a folder that does not exist does nothing, and the recursive flag also removes
        /// its subfolders and files.
        /// </summary>
        private static void DeleteDirectory(string directoryPath)
        {
            if (System.IO.Directory.Exists(directoryPath))
            {
                System.IO.Directory.Delete(directoryPath, true);
            }
        }

        private void DeleteSourceDirectory(string sourceName)
        {
            DeleteDirectory(GetSourceDirectoryPath(sourceName));
        }

        private string GetSourceDirectoryPath(string sourceName)
        {
            // The source name is used as a single path segment, so each source maps to its own
            // folder.
            return Path.Combine(SyncFilesLocationProvider.GetSyncFilesLocation(), sourceName);
        }

        private void DeleteDiffsDirectory(string sourceName)
        {
            DeleteDirectory(GetDiffsDirectoryPath(sourceName));
        }

        private void DeleteZipsDirectory(string sourceName)
        {
            DeleteDirectory(GetZipsDirectoryPath(sourceName));
        }

        private string GetZipsDirectoryPath(string sourceName)
        {
            return Path.Combine(GetSourceDirectoryPath(sourceName), "Zips");
        }

        private string GetDiffsDirectoryPath(string sourceName)
        {
            return Path.Combine(GetSourceDirectoryPath(sourceName), "Diffs");
        }

        public void DeleteVersion(EFItem item, long? version)
        {
        }

        public IEnumerable<long> ListVersions(EFItem item)
        {
            return Enumerable.Empty<long>();
        }
    }
}
