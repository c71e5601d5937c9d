/*
 * Builds lock names for upload sessions, item upload sessions, items and sources. A subdomain
 * prefix is added when one is configured, so the same ID in different subdomains gives different
 * names.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Identity;

namespace Dorlavex.Sync.Server;

public class LockNameRegistry(Maybe<Subdomain> subdomain)
{
    private Maybe<Subdomain> Subdomain { get; } = subdomain;

    public string GetForUploadSession(long uploadSessionID) =>
        Subdomain.HasNoValue
            ? $"UploadSession_{uploadSessionID}"
            : $"Subdomain_{Subdomain.GetValueOrThrow()}_UploadSession_{uploadSessionID}";

    public string GetForItemUploadSession(long itemUploadSessionID) =>
        Subdomain.HasNoValue
            ? $"ItemUploadSession_{itemUploadSessionID}"
            : $"Subdomain_{Subdomain.GetValueOrThrow()}_ItemUploadSession_{itemUploadSessionID}";

    public string GetForItem(int itemID) =>
        Subdomain.HasNoValue
            ? $"Item_{itemID}"
            : $"Subdomain_{Subdomain.GetValueOrThrow()}_Item_{itemID}";

    public string GetForSource(int sourceID) =>
        Subdomain.HasNoValue
            ? $"Source_{sourceID}"
            : $"Subdomain_{Subdomain.GetValueOrThrow()}_Source_{sourceID}";
}
