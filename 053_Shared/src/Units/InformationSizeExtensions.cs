/*
 * Extension methods that turn numbers into InformationSize values, e.g. 5.Megabytes() is 5 *
 * 1,048,576 = 5,242,880 bytes.
 */
namespace Shared.Units
{
    public static class InformationSizeExtensions
    {
        public static InformationSize Bytes(this long bytes) => InformationSize.FromBytes(bytes);

        public static InformationSize Kilobytes(this int kilobytes) => InformationSize.FromBytes(kilobytes * InformationSize.BytesPerKilobyte);

        public static InformationSize Megabytes(this int megabytes) => InformationSize.FromBytes(megabytes * InformationSize.BytesPerMegabyte);

        public static InformationSize Megabytes(this long megabytes) => InformationSize.FromBytes(megabytes * InformationSize.BytesPerMegabyte);

        /// <summary>
        /// The constant is long, so the int is widened before multiplying: 3.Gigabytes() gives
        /// 3,221,225,472 bytes instead of wrapping around.
        /// </summary>
        public static InformationSize Gigabytes(this int gigabytes) => InformationSize.FromBytes(gigabytes * InformationSize.BytesPerGigabyte);
    }
}
