/*
 * Encrypts a string under a fresh KMS data key and decrypts it again. Encrypt asks KMS for an
 * AES-128 data key and AES-encrypts the UTF-8 text with its plaintext copy and a random IV. It
 * returns the ciphertext, the IV and the copy of the key that KMS encrypted. Decrypt first has KMS
 * unwrap that key, then reverses the AES step. Both calls use the master key ID fixed at
 * construction, which FromMasterKeyAlias can resolve from an alias. All three arrays from one
 * Encrypt call must be kept together, because Decrypt needs every one of them.
 */
using Amazon;
using Amazon.KeyManagementService;
using Amazon.KeyManagementService.Model;
using Dorlavex.Master.AWS;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Dorlavex.Master.Security;

public class AWSKMSEnvelopeEncryptor : IEnvelopeEncryptor
{
    /// <summary>
    /// Only the key ID is checked here: a blank or whitespace ID throws, and the client is stored
    /// as given.
    /// </summary>
    public AWSKMSEnvelopeEncryptor(string masterKeyId, IAmazonKeyManagementService client)
    {
        if (string.IsNullOrWhiteSpace(masterKeyId))
        {
            throw new ArgumentNullException("Master key ID cannot be null or empty");
        }

        MasterKeyID = masterKeyId;
        AmazonKeyManagementService = client;
    }

    public string MasterKeyID { get; private set; }

    private IAmazonKeyManagementService AmazonKeyManagementService { get; set; }

    public static AWSKMSEnvelopeEncryptor FromMasterKeyAlias(IAmazonClientFactory clientFactory, string masterKeyAlias, RegionEndpoint region = null)
    {
        IAmazonKeyManagementService client = clientFactory.GetKMS(region);
        // Blocks on DescribeKeyAsync. KMS accepts an alias as KeyId and returns the key's
        // metadata, so the stored MasterKeyID is the resolved key ID and not the alias.
        string masterKeyId = client.DescribeKeyAsync(new DescribeKeyRequest() { KeyId = masterKeyAlias }).Result.KeyMetadata.KeyId;
        return new AWSKMSEnvelopeEncryptor(masterKeyId, client);
    }

    /// <summary>
    /// Creates a cipher text, initialization vector and an encrypted data key for a given plain text. The return result will contain the results of this encryption.
    /// </summary>
    public async Task<EnvelopeEncryptionResult> Encrypt(string plainText)
    {
        var request = new GenerateDataKeyRequest
        {
            KeyId = MasterKeyID,
            KeySpec = DataKeySpec.AES_128
        };

        // The response carries the data key twice: as Plaintext, used locally, and as
        // CiphertextBlob, encrypted under the master key and returned for storage.
        var response = AmazonKeyManagementService.GenerateDataKeyAsync(request).Result;

        byte[] dataKeyDecrypted = response.Plaintext.ToArray();

        // Encrypt the text with the plain text data key
        using (Aes aes = Aes.Create())
        {
            // Aes.Create generates a random IV. The 16-byte AES_128 data key selects AES-128 in
            // the default CBC mode with PKCS7 padding.
            ICryptoTransform encryptor = aes.CreateEncryptor(dataKeyDecrypted, aes.IV);

            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter textToWrite = new StreamWriter(cryptoStream, Encoding.UTF8))
                    {
                        textToWrite.Write(plainText);
                    }
                }

                // The CryptoStream has been disposed by this point, which writes the final padded
                // block into ms, so the ciphertext is complete.
                return new EnvelopeEncryptionResult()  
                {
                    CipherText = ms.ToArray(),
                    InitializationVector = aes.IV,
                    EncryptedDataKey = response.CiphertextBlob.ToArray() 
                };
            }
        }
    }

    /// <summary>
    /// Decrypts the data key, then finally decrypts the cipher text
    /// </summary>
    public async Task<string> Decrypt(byte[] dataKeyEncrypted, byte[] iv, byte[] cipherText)
    {
        // Naming the master key makes KMS refuse a blob that was encrypted under a different key.
        var request = new DecryptRequest
        {
            KeyId = MasterKeyID,
            CiphertextBlob = new MemoryStream(dataKeyEncrypted)
        };

        var response = await AmazonKeyManagementService.DecryptAsync(request);

        // Decrypt using the decrypted data key
        using (Aes aes = Aes.Create())
        {
            // The key and IV must be the ones from Encrypt. A wrong key usually throws
            // CryptographicException when the padding is checked.
            ICryptoTransform decryptor = aes.CreateDecryptor(response.Plaintext.ToArray(), iv);

            using (MemoryStream ms = new MemoryStream(cipherText))
            {
                using (CryptoStream cryptoStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader reader = new StreamReader(cryptoStream, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
        }
    }
}
