/*
 * Holds the region, bucket and base path for sync S3 storage.
 */
namespace Dorlavex.Master.Contexts
{
    public class SyncS3Settings
    {
        public string Region { get; set; }

        public string Bucket { get; set; }

        public string BasePath { get; set; }
    }
}
