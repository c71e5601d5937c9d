/*
 * Provides blocking versions of AWS SDK S3 calls: each public operation waits on the SDK task and
 * runs through RunWithExceptionHandling. That method retries once after a two-second pause on a
 * small set of transient error codes, turns 404 responses into ObjectNotFoundException, and wraps
 * other S3 errors in S3AccessException, whose message carries the request id, error code, attempt
 * count and first-attempt duration. Operations with no result return a placeholder object so they
 * fit the generic wrapper. Stream uploads rewind the stream before each attempt and give up after
 * the first failure when it cannot seek, and prefix deletion deletes one listing page at a time.
 */
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using Nito.AsyncEx.Synchronous;
using NLog;
using Dorlavex.Master.Contexts.Item.Storage;
using Shared;
using Shared.Time;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace Dorlavex.Master.AWS.S3
{
    internal class S3Facade : IS3Facade
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public const string ERROR_CODE_REQUEST_TIMEOUT = "RequestTimeout";
        public const string ERROR_CODE_SERVICE_UNAVAILABLE = "ServiceUnavailable";
        public const string ERROR_CODE_SLOW_DOWN = "SlowDown";
        public const string ERROR_CODE_INTERNAL_ERROR = "InternalError";

        /// <summary>
        /// Error codes that earn a second attempt; any other S3 error fails at once.
        /// </summary>
        private static readonly string[] RETRYABLE_ERRORS = { ERROR_CODE_REQUEST_TIMEOUT, ERROR_CODE_SERVICE_UNAVAILABLE, ERROR_CODE_SLOW_DOWN, ERROR_CODE_INTERNAL_ERROR };

        /// <summary>
        /// Total attempts, counting the first, so a transient error is retried at most once.
        /// </summary>
        private const int MAX_ATTEMPTS = 2;

        public S3Facade(IAmazonS3 s3Client, IClock clock)
        {
            S3Client = s3Client;
            Clock = clock;
        }

        /// <summary>
        /// Never assigned, so it stays null; void operations return it from their lambda only to
        /// satisfy the Func&lt;T&gt; signature of RunWithExceptionHandling.
        /// </summary>
        private object Anything { get; }
        private IAmazonS3 S3Client { get; }
        private IClock Clock { get; }

        public bool DoesS3BucketExist(string bucketName)
        {
            return RunWithExceptionHandling(() => AmazonS3Util.DoesS3BucketExistV2Async(S3Client, bucketName).WaitAndUnwrapException(), "DoesS3BucketExistV2Async");
        }

        public bool DoesObjectMetadataExist(string bucketName, string key)
        {
            try
            {
                // The metadata response is discarded: reaching the next line means the key exists,
                // while a 404 surfaces as ObjectNotFoundException.
                RunWithExceptionHandling(() => S3Client.GetObjectMetadataAsync(bucketName, key).WaitAndUnwrapException(), "GetObjectMetadataAsync", key);
                return true;
            }
            catch (ObjectNotFoundException) //This will get thrown by RunWithExceptionHandling even if it wasn't from this GetObjectMetadataAsync call
            {
                return false;
            }
        }

        public ListObjectsV2Response ListObjectsV2(string bucketName, string prefix, string nextContinuationToken = null)
        {
            // A null continuation token asks for the first page; callers pass the previous
            // response's NextContinuationToken to get the next one.
            var s3Request = new ListObjectsV2Request
            {
                BucketName = bucketName,
                Prefix = prefix,
                ContinuationToken = nextContinuationToken
            };

            return RunWithExceptionHandling(() => S3Client.ListObjectsV2Async(s3Request).WaitAndUnwrapException(), "ListObjectsV2Async", prefix);
        }

        public IEnumerable<S3Object> ListObjectsAllPages(string bucketName, string prefix, string delimiter = null)
        {
            // ToList enumerates every result inside the wrapper, so errors raised during
            // enumeration are retried and translated here rather than at the caller.
            return RunWithExceptionHandling(() => S3Client.ListObjectsAllPages(bucketName, prefix, delimiter: delimiter).ToList(), "ListObjectsAllPages", prefix);
        }

        public IEnumerable<string> ListDirectory(string bucketName, string prefix)
        {
            return RunWithExceptionHandling(() => S3Client.ListDirectory(bucketName, prefix).ToList(), "ListDirectory", prefix);
        }

        public Stream GetObjectStream(string bucketName, string key)
        {
            // The response object is not kept, so the caller is left holding only its stream.
            return GetObject(bucketName, key).ResponseStream;
        }

        public GetObjectResponse GetObject(string bucketName, string key)
        {
            return RunWithExceptionHandling(() => S3Client.GetObjectAsync(bucketName, key).WaitAndUnwrapException(), "GetObjectAsync", key);
        }

        public void DeleteObject(string bucketName, string key)
        {
            RunWithExceptionHandling(() =>
            {
                S3Client.DeleteObjectAsync(bucketName, key).WaitAndUnwrapException();
                return Anything;
            }, "DeleteObjectAsync", key);
        }

        public void DeleteObjects(string bucketName, List<KeyVersion> objects)
        {
            RunWithExceptionHandling(() =>
            {
                S3Client.DeleteObjectsAsync(new DeleteObjectsRequest { BucketName = bucketName, Objects = objects }).WaitAndUnwrapException();
                return Anything;
            }, "DeleteObjectsAsync");
        }

        public void PutObject(string bucketName, string key, string contentBody, IEnumerable<KeyValuePair<string, string>> metadata = null)
        {
            var putRequest = new PutObjectRequest { BucketName = bucketName, Key = key, ContentBody = contentBody };
            // A null metadata argument is treated as an empty list.
            metadata = metadata ?? Enumerable.Empty<KeyValuePair<string, string>>();
            foreach (var item in metadata)
                putRequest.Metadata.Add(item.Key, item.Value);

            RunWithExceptionHandling(() =>
            {
                S3Client.PutObjectAsync(putRequest).WaitAndUnwrapException();
                return Anything;
            }, "PutObjectAsync", key);
        }

        public PutObjectResponse PutObject(string bucketName, string key, Stream stream, IEnumerable<KeyValuePair<string, string>> metadata = null)
        {
            // Captured before the call and passed as the retry flag, so an unseekable stream is
            // not sent again after a failure, since its consumed bytes cannot be rewound.
            var canSeek = stream.CanSeek;
            metadata = metadata ?? Enumerable.Empty<KeyValuePair<string, string>>();

            return RunWithExceptionHandling(() =>
            {
                if (stream.CanSeek)
                {
                    // Rewinding inside the lambda makes every attempt, the retry included, upload
                    // from the first byte.
                    stream.Seek(0, SeekOrigin.Begin);
                }

                return PutObject(bucketName, key, stream, stream.Length, metadata);
            }, "PutObject", key, canSeek);
        }

        public void DeleteAllObjectsWithKeyPrefix(string bucketName, string prefix)
        {
            ListObjectsV2Response response = null;
            do
            {
                // The first pass sends a null token; later passes continue from where the previous
                // page ended.
                response = ListObjectsV2(bucketName, prefix, response?.NextContinuationToken);

                var objectsToDelete = response.S3Objects.Select(obj => new KeyVersion { Key = obj.Key }).ToList();
                // An empty page ends the method at once, which also covers a prefix with no
                // objects.
                if (!objectsToDelete.Any())
                    return;

                // Each listed page is deleted in one batch request before the next page is
                // fetched, and the loop stops once S3 reports no more pages.
                DeleteObjects(bucketName, objectsToDelete);
            } while (response.IsTruncated);
        }

        public CopyObjectResponse CopyObject(string bucketName, string objectKey, string destinationKey)
        {
            // Source and destination are in the same bucket; only the key differs.
            return RunWithExceptionHandling(() => S3Client.CopyObjectAsync(new CopyObjectRequest
            {
                SourceBucket = bucketName,
                SourceKey = objectKey,
                DestinationBucket = bucketName,
                DestinationKey = destinationKey
            }).WaitAndUnwrapException(), "CopyObjectAsync");
        }

        // Don't call directly - this method does not handle retries due to the stream being in an unknown position once a failure occurs. 
        private PutObjectResponse PutObject(string bucketName, string key, Stream stream, long contentLength, IEnumerable<KeyValuePair<string, string>> metadata)
        {
            var putRequest = new PutObjectRequest { BucketName = bucketName, Key = key, InputStream = stream };
            if (metadata != null)
                foreach (var item in metadata)
                    putRequest.Metadata.Add(item.Key, item.Value);
            putRequest.Headers.ContentLength = contentLength;

            return S3Client.PutObjectAsync(putRequest).WaitAndUnwrapException();
        }

        private T RunWithExceptionHandling<T>(Func<T> work, string s3OperationName, string keyOrPrefix = null, bool canRetryBasedOnRequestKnowlege = true)
        {
            // Counts attempts from 1, so the loop runs attempts 1 and 2 when MAX_ATTEMPTS is 2.
            int retryCount = 1;

            AmazonS3Exception firstException = null;
            // Timing starts before the first attempt and is only measured for that attempt, so
            // error messages can report how long the original request took.
            var firstAttemptStart = Clock.UtcNow;
            TimeSpan? firstAttemptDuration = null;

            while (retryCount <= MAX_ATTEMPTS)
            {
                try
                {
                    T result = work();
                    if (retryCount > 1)
                    {
                        Logger.Info("Performing of {operation} {keyOrPrefix} was successful after attempt {attemptCount}.",
                                    s3OperationName,
                                    string.IsNullOrWhiteSpace(keyOrPrefix) ? string.Empty : " for key or prefix " + keyOrPrefix,
                                    retryCount);
                    }

                    return result;
                }
                catch (AmazonS3Exception ex) when (RETRYABLE_ERRORS.Contains(ex.ErrorCode))
                {
                    if (retryCount == 1)
                    {
                        firstAttemptDuration = Clock.UtcNow - firstAttemptStart;
                        firstException = ex;
                        // When the request cannot be repeated, the loop is left after recording
                        // the first error, and the final S3AccessException is thrown.
                        if (!canRetryBasedOnRequestKnowlege)
                            break;

                        Logger.Warn(ex, CreateExceptionMessage(s3OperationName, ex, keyOrPrefix) + " in the first attempt, retry will take place.");
                    }

                    // With MAX_ATTEMPTS of 2, the only sleep follows attempt 1 and lasts 2^1 = 2
                    // seconds; after attempt 2 there is no wait and the loop ends.
                    var waitInSeconds = Math.Pow(2, retryCount);
                    if (retryCount < MAX_ATTEMPTS)
                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(waitInSeconds));

                    retryCount++;
                }
                catch (AmazonS3Exception ex) when (ex.StatusCode == HttpStatusCode.NotFound) //AmazonClientExceptions are not retryable so don't need to include them in RETRYABLE_ERRORS
                {
                    // Not retried; DoesObjectMetadataExist relies on this exception type to report
                    // a missing key.
                    throw new ObjectNotFoundException("Cannot find key or prefix: " + keyOrPrefix + ".", ex);
                }
                catch (AmazonS3Exception ex)
                {
                    if (retryCount == 1)
                        firstAttemptDuration = Clock.UtcNow - firstAttemptStart;
                    // Any other S3 error ends the loop at once; the duration is recorded here on
                    // attempt 1, while on attempt 2 the retryable branch has already set it.
                    throw new S3AccessException(CreateExceptionMessage(s3OperationName, ex, keyOrPrefix, attempts: retryCount, originalDuration: firstAttemptDuration), ex);
                }
            }

            //We got here because a retrayable error or an unexpected error
            throw new S3AccessException(CreateExceptionMessage(s3OperationName, firstException, keyOrPrefix, attempts: retryCount, originalDuration: firstAttemptDuration), firstException);
        }

        private string CreateExceptionMessage(string s3OperationName, AmazonS3Exception exception, string keyOrPrefix = null, int? attempts = null, TimeSpan? originalDuration = null)
        {
            // Produces a message such as "Error occurred performing a GetObjectAsync request to S3
            // for key or prefix <key> (RequestId:<id>, ErrorCode:SlowDown, Attempts:1,
            // OriginalDuration:<time>)", leaving out the key, attempts and duration parts when
            // they are absent.
            return $"Error occurred performing a {s3OperationName} request to S3" +
                (string.IsNullOrWhiteSpace(keyOrPrefix) ? string.Empty : " for key or prefix " + keyOrPrefix) +
                $" (RequestId:{exception.RequestId}, ErrorCode:{exception.ErrorCode}" +
                (!attempts.HasValue ? string.Empty : $", Attempts:{attempts.Value}") +
                (!originalDuration.HasValue ? string.Empty : $", OriginalDuration:{originalDuration.Value}") +
                ")";
        }
    }
}
