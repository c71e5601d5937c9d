/*
 * A named, maskable value. Encryption state, escaped name and display value are get-only, and
 * Clone returns another IParameter.
 */
namespace Dorlavex.Sync.Client
{
    public interface IParameter
    {
        string Name { get; set; }
        bool IsMasked { get; set; }
        string Value { get; set; }
        bool IsEncrypted { get; }
        string EscapedName { get; }
        string DisplayValue { get; }
        IParameter Clone();
    }
}
