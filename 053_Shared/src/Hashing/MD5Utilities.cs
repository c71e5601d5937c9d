using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Shared.Hashing
{
    /// <summary>
    /// MD5 checksums as lowercase hex, with an optional "&lt;file&gt;.md5" side file that keeps the
    /// checksum of a file so it need not be read again.
    /// </summary>
    public static class MD5Utilities
    {
        public const string MD5_FILE_EXTENSION = ".md5";

        public static string CalcMd5FromByteArray(byte[] bytes)
        {
            using var md5 = MD5.Create();
            return ToHex(md5.ComputeHash(bytes));
        }

        public static string CalcMd5FromStream(Stream stream)
        {
            using var md5 = MD5.Create();
            return ToHex(md5.ComputeHash(stream));
        }

        /// <summary>
        /// The file's checksum. With <paramref name="useMd5File"/>, a side file written after the
        /// file was last changed is read instead of hashing the file.
        /// </summary>
        public static string GetMd5(string filePath, bool useMd5File = false)
        {
            if (useMd5File)
            {
                var md5FilePath = GetMd5FilePath(filePath);
                if (File.Exists(md5FilePath) && File.GetLastWriteTimeUtc(md5FilePath) >= File.GetLastWriteTimeUtc(filePath))
                {
                    var stored = File.ReadAllText(md5FilePath).Trim();
                    if (stored.Length == 32)
                        return stored;
                }
            }

            using var stream = File.OpenRead(filePath);
            return CalcMd5FromStream(stream);
        }

        /// <summary>
        /// Hashes the file, writes the side file and returns the checksum.
        /// </summary>
        public static string WriteMd5File(string filePath)
        {
            var md5 = GetMd5(filePath);
            File.WriteAllText(GetMd5FilePath(filePath), md5, Encoding.ASCII);
            return md5;
        }

        public static void DeleteMD5File(string filePath)
        {
            var md5FilePath = GetMd5FilePath(filePath);
            if (File.Exists(md5FilePath))
                File.Delete(md5FilePath);
        }

        public static string GetMd5FilePath(string filePath) => filePath + MD5_FILE_EXTENSION;

        private static string ToHex(byte[] hash)
        {
            var builder = new StringBuilder(hash.Length * 2);
            foreach (var b in hash)
                builder.Append(b.ToString("x2"));
            return builder.ToString();
        }
    }
}
