using System;

namespace Dorlavex.Master.Security
{
    /// <summary>
    /// An <see cref="EnvelopeEncryptionResult"/> with each part as base64 text, for passing in JSON or arguments.
    /// </summary>
    public class StringifiedEnvelopeEncryptionResult
    {
        public string CipherText { get; set; }

        public string InitializationVector { get; set; }

        public string EncryptedDataKey { get; set; }

        public static StringifiedEnvelopeEncryptionResult FromByteArrays(byte[] cipherText, byte[] initializationVector, byte[] encryptedDataKey)
        {
            return new StringifiedEnvelopeEncryptionResult
            {
                CipherText = Convert.ToBase64String(cipherText),
                InitializationVector = Convert.ToBase64String(initializationVector),
                EncryptedDataKey = Convert.ToBase64String(encryptedDataKey)
            };
        }
    }
}
