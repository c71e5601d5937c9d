using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Shared.Security
{
    /// <summary>
    /// Encrypts stored secrets (connection strings, passwords, masked parameters) with Rijndael (AES,
    /// 256-bit key, CBC). The key and IV are derived from the caller's salt with PBKDF2, so a value
    /// encrypted with one salt decrypts only with the same salt. The result is Base64 text; null and
    /// empty values pass through unchanged.
    /// </summary>
    public static class RijndaelManagedEncryption
    {
        private static readonly byte[] DerivationSalt = Encoding.UTF8.GetBytes("Shared.Security.RijndaelManagedEncryption");
        private const int DerivationIterations = 10000;

        public static string EncryptRijndael(string value, string salt)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            using (var rijndael = Create(salt))
            using (var encryptor = rijndael.CreateEncryptor())
            using (var buffer = new MemoryStream())
            {
                using (var crypto = new CryptoStream(buffer, encryptor, CryptoStreamMode.Write))
                {
                    var bytes = Encoding.UTF8.GetBytes(value);
                    crypto.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(buffer.ToArray());
            }
        }

        public static string DecryptRijndael(string value, string salt)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            using (var rijndael = Create(salt))
            using (var decryptor = rijndael.CreateDecryptor())
            using (var crypto = new CryptoStream(new MemoryStream(Convert.FromBase64String(value)), decryptor, CryptoStreamMode.Read))
            using (var reader = new StreamReader(crypto, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static RijndaelManaged Create(string salt)
        {
            if (string.IsNullOrEmpty(salt))
                throw new ArgumentException("A salt is required.", nameof(salt));

            using (var derive = new Rfc2898DeriveBytes(salt, DerivationSalt, DerivationIterations))
            {
                return new RijndaelManaged
                {
                    KeySize = 256,
                    BlockSize = 128,
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7,
                    Key = derive.GetBytes(32),
                    IV = derive.GetBytes(16)
                };
            }
        }
    }
}
