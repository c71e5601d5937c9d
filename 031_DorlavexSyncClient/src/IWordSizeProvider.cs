/*
 * Exposes one read-only flag telling callers whether it is 64-bit.
 */
namespace Dorlavex.Sync.Client
{
    public interface IWordSizeProvider
    {
        bool Is64Bit { get; }
    }
}
