/*
 * Pairs a resource name with a flag saying whether it is allowed.
 */
#nullable enable

namespace Dorlavex.Master.Models
{
    public class DorlavexConnectPrivateResource
    {
        public string? Name { get; set; }
        public bool IsAllowed { get; set; }
    }
}
