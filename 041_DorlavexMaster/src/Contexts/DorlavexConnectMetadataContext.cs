/*
 * Lists bundles, channels and branches through the file accessor, combining public items with
 * private ones that an allow list in system settings admits. A private item appears only when its
 * name is on that list or equals an optional forced name. GetBestMatchingBranch resolves a channel
 * and a branch to one action and sorts its files by extension into code, parameter schema and
 * configuration schema. SetPrivateAllowList rebuilds the stored list, keeping only names that
 * exist as private resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorlavex.Master.Connectors;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;

namespace Dorlavex.Master.Contexts
{
    public class DorlavexConnectMetadataContext : IDorlavexConnectMetadataContext
    {
        private IFileAccessor FileAccessor { get; }
        /// <summary>
        /// The setting is read on every access, and a null setting counts as an empty list, which
        /// admits no private items.
        /// </summary>
        private IList<string> PrivateActions { get => SystemSettings.EtlDorlavexConnectPrivateAllowList ?? new List<string>(); }
        private ISystemSettingRepository SystemSettings { get; }
        private const string DEFAULT_BRANCH_NAME = "Latest";

        public DorlavexConnectMetadataContext(IFileAccessor fileAccessor, ISystemSettingRepository systemSettingRepository)
        {
            FileAccessor = fileAccessor;
            SystemSettings = systemSettingRepository;
        }

        public IEnumerable<DorlavexConnectBundle> GetAllBundles(string forcedBundleName = null)
        {
            // Public bundles are always included; private bundles are added only if allowed or
            // forced.
            return FileAccessor.GetBundles()
                .Union(FileAccessor.GetBundles(true).Where(bundle =>
                    PrivateActions.Contains(bundle.Name) || !string.IsNullOrEmpty(forcedBundleName) && forcedBundleName == bundle.Name));
        }

        public DorlavexConnectBundle GetBundleByName(string name)
        {
            // The forced name is not passed here, so a private bundle is found only when it is on
            // the allow list. SingleOrDefault returns null for no match and throws if two listed
            // bundles share the name.
            return GetAllBundles().SingleOrDefault(bundle => bundle.Name == name);
        }

        public IEnumerable<DorlavexConnectChannel> GetAllChannels(string forcedChannelName = null)
        {
            // Channel names are combined as strings, so a name present in both public and private
            // sets appears once. Every channel is given "Latest" as its default branch, and the
            // list is sorted by name.
            return FileAccessor.GetChannelNames()
                .Union(FileAccessor.GetChannelNames(true).Where(channelName =>
                    PrivateActions.Contains(channelName) || (!string.IsNullOrEmpty(forcedChannelName) && forcedChannelName == channelName)))
                .Select(channelName => new DorlavexConnectChannel { Name = channelName, DefaultBranch = DEFAULT_BRANCH_NAME })
                .OrderBy(channel => channel.Name)
                .ToList();
        }

        public IEnumerable<DorlavexConnectBranch> GetAllBranches(string channelName)
        {
            var branchNames = FileAccessor.GetBranchNames(channelName);
            // Private branches are searched only when the public search finds none and the channel
            // is on the allow list; a forced name does not count here.
            if (!branchNames.Any() && PrivateActions.Contains(channelName))
                branchNames = FileAccessor.GetBranchNames(channelName, true);

            var branches = new List<DorlavexConnectBranch>();
            foreach (var branchName in branchNames)
            {
                branches.Add(new DorlavexConnectBranch { ChannelName = channelName, Name = branchName });
            }

            // The sort puts "Latest" first and orders the rest ordinally, as shown in the comparer
            // below.
            branches.Sort(DorlavexBranchComparer);
            return branches;
        }

        public DorlavexConnectBranch GetBestMatchingBranch(string desiredChannel, string desiredBranch, string forcedChannelName = null)
        {
            // A public channel takes precedence over a private channel of the same name. A private
            // channel is used only if it is allowed or forced and it exists, and any other case
            // throws FileNotFoundException.
            if (FileAccessor.GetChannelNames().Contains(desiredChannel))
                return FindBestMatchingManagedAction(desiredChannel, desiredBranch, false);
            if ((PrivateActions.Contains(desiredChannel) || (!string.IsNullOrEmpty(forcedChannelName) && forcedChannelName == desiredChannel)) && FileAccessor.GetChannelNames(true).Contains(desiredChannel))
                return FindBestMatchingManagedAction(desiredChannel, desiredBranch, true);

            throw new FileNotFoundException("Failed to find a managed action for " + desiredChannel);
        }

        public IEnumerable<DorlavexConnectPrivateResource> GetAllPrivateResources()
        {
            var privateBundleNames = FileAccessor.GetChannelNames(true);
            var privateBundles = FileAccessor.GetBundles(true);

            // Lists every private channel name and private bundle name once, each flagged by
            // whether the allow list currently holds it.
            return privateBundleNames.Union(privateBundles.Select(bundle => bundle.Name))
                .Select(name => new DorlavexConnectPrivateResource
                {
                    IsAllowed = PrivateActions.Contains(name),
                    Name = name
                });
        }

        public void SetPrivateAllowList(IEnumerable<string> privateResourceNames)
        {
            var privateChannels = FileAccessor.GetChannelNames(true).ToList();
            var privateBundles = FileAccessor.GetBundles(true);

            // Requested names that are not existing private channels or private bundles are
            // dropped.
            var privateActions = privateResourceNames.Where(name => privateChannels.Contains(name)).ToList();

            foreach (var bundle in privateBundles)
            {
                if (privateResourceNames.Contains(bundle.Name))
                {
                    privateActions.Add(bundle.Name);
                    // Selecting a private bundle also admits its default channel, but only if that
                    // channel exists privately.
                    if (privateChannels.Contains(bundle.DefaultChannelName))
                    {
                        privateActions.Add(bundle.DefaultChannelName);
                    }
                }
            }

            SystemSettings.EtlDorlavexConnectPrivateAllowList = privateActions;
        }

        private DorlavexConnectBranch FindBestMatchingManagedAction(string channel, string branch, bool searchPrivate)
        {
            var branchNames = FileAccessor.GetBranchNames(channel, searchPrivate);
            // An unknown branch falls back to "Latest" without checking that it exists. The
            // returned branch takes its name and channel from the action, not from the request.
            var branchName = branchNames.Contains(branch) ? branch : DEFAULT_BRANCH_NAME;
            var action = FileAccessor.GetAction(channel, branchName, searchPrivate);
            var matchingBranch = new DorlavexConnectBranch { Name = action.Branch, ChannelName = action.Channel };

            // The file extensions are compared case-sensitively, other extensions are ignored, and
            // a later file with the same extension overwrites an earlier one.
            foreach (var file in action.Files)
            {
                if (Path.GetExtension(file.Filename) == ".csx")
                {
                    matchingBranch.Code = file.Content;
                    matchingBranch.UpdatedAt = file.LastModified;
                }
                else if (Path.GetExtension(file.Filename) == ".txt")
                {
                    matchingBranch.ParameterSchema = file.Content;
                }
                else if (Path.GetExtension(file.Filename) == ".json")
                {
                    matchingBranch.ConfigurationSchema = file.Content;
                }
            }

            return matchingBranch;
        }

        /// <summary>
        /// "Latest" sorts before every other name, and the rest sort ordinally. For example, "b",
        /// "Latest", "A" sort as "Latest", "A", "b", because ordinal order puts capital letters
        /// before lowercase ones.
        /// </summary>
        private static int DorlavexBranchComparer(DorlavexConnectBranch a, DorlavexConnectBranch b)
        {
            if (a.Name == DEFAULT_BRANCH_NAME)
                return b.Name == DEFAULT_BRANCH_NAME ? 0 : -1;
            if (b.Name == DEFAULT_BRANCH_NAME)
                return 1;
            return string.CompareOrdinal(a.Name, b.Name);
        }
    }
}
