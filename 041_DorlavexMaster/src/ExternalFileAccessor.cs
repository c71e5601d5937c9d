/*
 * Reads connector metadata from one S3 bucket, under a top-level folder chosen by the
 * private/public flag. Bundles are JSON files under bundles/. Channel names are the first folder
 * level under channels/, and branch names are the next level under a channel. An action is every
 * file below a channel/branch folder, read into memory. The S3 client is built lazily on first
 * use, from the region named in settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Dorlavex.Master.AWS.S3;
using Dorlavex.Master.Connectors;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;

namespace Dorlavex.Master
{
    /// <summary>
    /// Gets cloud file data
    /// </summary>
    internal class ExternalFileAccessor : IFileAccessor
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly Lazy<S3Facade> _s3FileStore;

        private S3Facade S3FileStore => _s3FileStore.Value;

        private readonly string _bucketName;

        public ExternalFileAccessor(IS3ClientFactory clientFactory, IDorlavexConnectSettingsRepository dorlavexConnectSettings)
        {
            _bucketName = dorlavexConnectSettings.S3BucketName;

            _s3FileStore = new Lazy<S3Facade>(()=>new S3Facade(clientFactory.GetS3(Amazon.RegionEndpoint.GetBySystemName(dorlavexConnectSettings.S3BucketRegion)), new Shared.Time.SystemClock()));
        }

        public IEnumerable<DorlavexConnectBundle> GetBundles(bool returnPrivate)
        {
            var folder = (returnPrivate ? "private" : "public") + "/bundles/";

            var bundleJsonObjectKeys = GetObjectKeysWithPrefix(folder);
            var bundles = new List<DorlavexConnectBundle>();
            // Only keys whose extension is exactly .json are read; folder markers and other files
            // under bundles/ are skipped.
            foreach (var bundleKey in bundleJsonObjectKeys.Where(key => Path.GetExtension(key) == ".json"))
            {
                var bundle = JsonSerializer.Deserialize<DorlavexConnectBundle>(ReadContent(S3FileStore.GetObjectStream(_bucketName, bundleKey)))!;

                bundles.Add(bundle);
            }

            return bundles;
        }

        public IEnumerable<string> GetBranchNames(string channelName, bool returnPrivate = false)
        {
            var log = (returnPrivate ? "private" : "public") + "/channels/" + channelName + "/";
            return GetObjectNames(log);
        }

        public IEnumerable<string> GetChannelNames(bool returnPrivate = false)
        {
            var folder = (returnPrivate ? "private" : "public") + "/channels/";
            return GetObjectNames(folder);
        }

        /// <summary>
        /// Example: with prefix public/channels/, the key public/channels/alpha/main/a.json becomes
        /// alpha/main/a.json once the prefix is removed, and GetUniqueFolderNames yields alpha. A
        /// key equal to the prefix becomes empty and is dropped.
        /// </summary>
        private IEnumerable<string> GetObjectNames(string prefix)
        {

            Logger.Debug("Search S3 for all files with {Prefix}", prefix);

            return GetUniqueFolderNames(GetObjectKeysWithPrefix(prefix).Select(key => key.Replace(prefix, ""))
                .Where(key => !string.IsNullOrWhiteSpace(key))
                .ToList());
        }

        private IEnumerable<string> GetObjectKeysWithPrefix(string prefix)
        {
            return S3FileStore.ListObjectsV2(_bucketName, prefix)
                .S3Objects
                .Select(s3Object => s3Object.Key)
                .ToList();
        }

        public DorlavexAction GetAction(string channel, string branch, bool searchPrivate = false)
        {

            var actionFolder = (searchPrivate ? "private" : "public") + "/channels/" + channel + "/" + branch + "/";
            Logger.Debug("Search S3 for all files with {Prefix}",actionFolder);
            // Keys ending in / are folder marker objects and are excluded. Every other key under
            // the prefix counts, including keys in deeper subfolders.
            var objectStream = S3FileStore.ListObjectsV2(_bucketName, actionFolder).S3Objects.Where(s3File => !s3File.Key.EndsWith("/")).ToList();

            if (!objectStream.Any())
            {
                throw new FileNotFoundException("Failed to find Action files for " + channel + " and " + branch);
            }

            // Each object is downloaded and read inside the deferred Select chain, and ToList
            // forces all downloads here. Filename keeps only the last path segment of the key.
            var actionFiles =
                objectStream.Select(file => new {file, responseStream = S3FileStore.GetObjectStream(_bucketName, file.Key)})
                    .Select(a => new DorlavexActionFile
                    {
                        Filename = Path.GetFileName(a.file.Key),
                        LastModified = a.file.LastModified,
                        Content = ReadContent(a.responseStream)
                    }).ToList();

            return new DorlavexAction
            {
                Channel = channel,
                Branch = branch,
                Files = actionFiles
            };
        }
        /// <summary>
        /// Disposing the StreamReader also disposes the S3 response stream it wraps.
        /// </summary>
        private static string ReadContent(Stream fileStream)
        {
            using (var streamReader = new StreamReader(fileStream))
            {
                return streamReader.ReadToEnd();
            }
        }

        /// <summary>
        /// Keeps the text before the first slash of each relative key. A key with no slash is a
        /// file directly in the folder and contributes no name. The set removes duplicates and
        /// promises no order.
        /// </summary>
        private static IEnumerable<string> GetUniqueFolderNames(List<string> s3Keys)
        {

            ISet<string?> uniqueFolderNames = new HashSet<string?>();
            foreach (var key in s3Keys)
            {
                var endOfChannelName = key.IndexOf("/", StringComparison.Ordinal);
                if (endOfChannelName < 0)
                {
                    continue;
                }
                var channelName = key.Substring(0, endOfChannelName);
                uniqueFolderNames.Add(channelName);
            }

            return uniqueFolderNames;
        }

    }
}
