/*
 * Pairs a list of shareable users with a list of shareable folders.
 */
using System.Collections.Generic;

namespace Dorlavex.Models.API
{
    public class ApiSharingTargets
    {
        public IEnumerable<ApiSharedUser> Users { get; set; }

        public IEnumerable<ApiSharedFolder> Folders { get; set; }
    }
}
