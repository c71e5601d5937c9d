/*
 * Storage type codes FS and S3, plus a custom S3 object metadata key that carries an MD5 value.
 */
namespace Dorlavex.Constants
{
    public static class ItemPartFileStorage
    {
        public const string FS_TYPE = "FS";
        public const string S3_TYPE = "S3";

        public static class S3
        {
            public const string CUSTOM_MD5_METADATA_KEY = "x-amz-meta-dorlavex-md5";
        }
    }
}
