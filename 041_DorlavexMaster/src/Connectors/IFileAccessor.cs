/*
 * Browses connect bundles, channels, branches and actions. Every boolean flag defaults to false,
 * so a caller must pass true explicitly for private entries.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Connectors
{
    public interface IFileAccessor
    {
        IEnumerable<DorlavexConnectBundle> GetBundles(bool returnPrivate = false);
        /// <summary>
        /// An action is looked up by a channel and branch pair.
        /// </summary>
        DorlavexAction GetAction(string channel, string branch, bool searchPrivate = false);
        IEnumerable<string> GetBranchNames(string channelName, bool returnPrivate = false);
        IEnumerable<string> GetChannelNames(bool returnPrivate = false);
    }
}
