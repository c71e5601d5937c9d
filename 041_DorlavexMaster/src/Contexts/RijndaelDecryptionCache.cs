using System.Collections.Concurrent;
using Shared.Security;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Decrypts encrypted setting values once and keeps the plain text, keyed by setting name,
    /// stored value and salt; a changed value or salt is a new entry.
    /// </summary>
    public class RijndaelDecryptionCache
    {
        private static readonly RijndaelDecryptionCache instance = new RijndaelDecryptionCache();

        private readonly ConcurrentDictionary<(string Name, string Value, string Salt), string> decrypted =
            new ConcurrentDictionary<(string Name, string Value, string Salt), string>();

        private RijndaelDecryptionCache() { }

        public static RijndaelDecryptionCache Instance() => instance;

        public string GetOrDecryptSetting(string name, string value, string salt)
        {
            return decrypted.GetOrAdd((name, value, salt), key => RijndaelManagedEncryption.DecryptRijndael(key.Value, key.Salt));
        }
    }
}
