using System.Threading.Tasks;

namespace Dorlavex.Master.Security
{
    /// <summary>
    /// Envelope encryption: the text is encrypted with a data key, and the data key with a master key.
    /// </summary>
    public interface IEnvelopeEncryptor
    {
        Task<EnvelopeEncryptionResult> Encrypt(string plainText);

        Task<string> Decrypt(byte[] dataKeyEncrypted, byte[] iv, byte[] cipherText);
    }
}
