/*
 * Adds blocking, page-by-page listing to an S3 client. Both methods build a ListObjectsV2 request,
 * wait on the async call and yield that page's entries. While the response reports truncation,
 * they send the request again with the previous continuation token. ListObjectsAllPages yields the
 * raw objects. ListDirectory always uses "/" as delimiter and yields the common prefixes first,
 * then the object keys, each with the prefix removed. Enumeration is lazy, so a page is fetched
 * only when the caller iterates that far.
 */
using Amazon.S3;
using Amazon.S3.Model;
using Nito.AsyncEx.Synchronous;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts.Item.Storage
{
    internal static class S3ClientExtensions
    {

        /// <summary>
        /// Default page size; S3 returns at most 1000 keys per ListObjectsV2 response, so a larger
        /// value gains nothing.
        /// </summary>
        private const int SDK_HARD_CAP_MAX_KEYS_PER_RESPONSE = 1000;

        public static IEnumerable<S3Object> ListObjectsAllPages(this IAmazonS3 s3Client, string bucketName, string prefix, int pageSize = SDK_HARD_CAP_MAX_KEYS_PER_RESPONSE, string? delimiter = null)
        {
            ListObjectsV2Request CreateRequest(string? nextContinuationToken = null) => new ListObjectsV2Request
            {
                BucketName = bucketName,
                Prefix = prefix,
                ContinuationToken = nextContinuationToken,
                MaxKeys = pageSize,
                Delimiter = delimiter
            };
            ListObjectsV2Response? response = null;
            // IsTruncated is compared with true, so a null value ends the loop like false.
            do
            {
                // The first pass has no response yet and sends no token. WaitAndUnwrapException
                // blocks the iterating thread and rethrows the task's own exception rather than an
                // AggregateException.
                response = s3Client.ListObjectsV2Async(CreateRequest(response != null ? response.NextContinuationToken : null)).WaitAndUnwrapException();
                foreach (S3Object s3Object in response.S3Objects)
                    yield return s3Object;
            } while (response.IsTruncated == true);
        }
        public static IEnumerable<string> ListDirectory(this IAmazonS3 s3Client, string bucketName, string prefix, int pageSize = SDK_HARD_CAP_MAX_KEYS_PER_RESPONSE)
        {
            ListObjectsV2Request CreateRequest(string? nextContinuationToken = null) => new ListObjectsV2Request
            {
                BucketName = bucketName,
                Prefix = prefix,
                ContinuationToken = nextContinuationToken,
                MaxKeys = pageSize,
                Delimiter = "/"
            };
            ListObjectsV2Response? response = null;
            do
            {
                response = s3Client.ListObjectsV2Async(CreateRequest(response != null ? response.NextContinuationToken : null)).WaitAndUnwrapException();
                foreach (string subdirectory in response.CommonPrefixes)
                {
                    if (!subdirectory.StartsWith(prefix))
                        continue;
                    // Strips the prefix, keeping the trailing slash of subfolders: prefix
                    // "s/1/items/" and common prefix "s/1/items/42/" yield "42/".
                    yield return subdirectory.Replace(prefix, "");
                }
                foreach (S3Object obj in response.S3Objects)
                {
                    if (!obj.Key.StartsWith(prefix))
                        continue;
                    yield return obj.Key.Replace(prefix, "");
                }
            } while (response.IsTruncated == true);
        }

    }
}
