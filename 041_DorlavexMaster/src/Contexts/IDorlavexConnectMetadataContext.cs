/*
 * Declares reads of DorlavexConnect bundles, channels, branches and private resources, several
 * taking an optional forced name, plus a setter for the private allow list by resource name.
 */
using System.Collections.Generic;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Public interface to retrieve DorlavexConnect metadata
    /// </summary>
    public interface IDorlavexConnectMetadataContext
    {
        IEnumerable<DorlavexConnectBundle> GetAllBundles(string forcedBundleName = null);
        DorlavexConnectBundle GetBundleByName(string name);
        IEnumerable<DorlavexConnectChannel> GetAllChannels(string forcedChannelName = null);
        IEnumerable<DorlavexConnectBranch> GetAllBranches( string channelName );
        /// <summary>
        /// Takes a desired channel and branch, plus an optional forced channel name, and returns a
        /// single DorlavexConnectBranch.
        /// </summary>
        DorlavexConnectBranch GetBestMatchingBranch(string desiredChannel, string desiredBranch, string forcedChannelName = null);
        IEnumerable<DorlavexConnectPrivateResource> GetAllPrivateResources();
        void SetPrivateAllowList(IEnumerable<string> privateResourceNames );
    }
}
