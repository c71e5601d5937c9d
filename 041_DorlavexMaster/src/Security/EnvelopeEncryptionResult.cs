/*
 * Holds the ciphertext, IV and encrypted data key from one envelope encryption, and converts all
 * three through StringifiedEnvelopeEncryptionResult.FromByteArrays.
 */
namespace Dorlavex.Master.Security;

public class EnvelopeEncryptionResult
{
    public byte[] CipherText { get; set; }

    public byte[] InitializationVector { get; set; }

    public byte[] EncryptedDataKey { get; set; }

    public StringifiedEnvelopeEncryptionResult ToStringifiedEnvelopeEncryptionResult()
    {
        return StringifiedEnvelopeEncryptionResult.FromByteArrays(CipherText, InitializationVector, EncryptedDataKey);
    }
}
