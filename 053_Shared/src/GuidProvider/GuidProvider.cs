using System;
using System.Security.Cryptography;
using Shared.DateTimeProvider;

namespace Shared.GuidProvider
{
    public class GuidProvider : IGuidProvider
    {
        private static readonly RandomNumberGenerator s_random = RandomNumberGenerator.Create();

        public GuidProvider() : this(StandardDateTimeProvider.INSTANCE)
        {
        }

        public GuidProvider(IDateTimeProvider dateTimeProvider)
        {
            DateTimeProvider = dateTimeProvider;
        }

        private IDateTimeProvider DateTimeProvider { get; }

        public Guid NewGuid() => Guid.NewGuid();

        /// <summary>
        /// RFC 9562 version 7: 48 bits of Unix milliseconds, then the version, 12 random bits, the
        /// variant and 62 random bits.
        /// </summary>
        public Guid NewV7Guid()
        {
            var bytes = new byte[16];
            lock (s_random)
                s_random.GetBytes(bytes);

            var milliseconds = DateTimeProvider.GetUnixTimeMilliseconds();
            for (var i = 0; i < 6; i++)
                bytes[i] = (byte)(milliseconds >> (8 * (5 - i)));

            bytes[6] = (byte)(0x70 | (bytes[6] & 0x0F));
            bytes[8] = (byte)(0x80 | (bytes[8] & 0x3F));

            // The bytes above are in RFC (big-endian) order; Guid's constructor reads the first
            // three fields little-endian.
            return new Guid(
                (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3],
                (short)((bytes[4] << 8) | bytes[5]),
                (short)((bytes[6] << 8) | bytes[7]),
                bytes[8], bytes[9], bytes[10], bytes[11], bytes[12], bytes[13], bytes[14], bytes[15]);
        }
    }
}
