/*
 * Signs JWT content through AWS KMS for the JWT library under the ES256 name. Sign hashes the
 * input with SHA-256 locally and sends the digest to KMS with a 15-second timeout. Any failure
 * becomes a logged exception, and the DER signature KMS returns is transcoded into the 64-byte R
 * and S form. Verification is not done here; Verify always throws.
 */
using Amazon.KeyManagementService;
using Amazon.KeyManagementService.Model;
using JWT.Algorithms;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace Dorlavex.Authentication.Tokens.JWT
{
    public class KMSSigningAlgorithm : IAsymmetricAlgorithm
    {
        //ES256 alg specified in spec https://www.rfc-editor.org/rfc/rfc7518#appendix-A.3
        private static readonly SigningAlgorithmSpec SigningAlgorithm = SigningAlgorithmSpec.ECDSA_SHA_256;

        public KMSSigningAlgorithm(KMSSigningContext context, Logger logger)
        {
            Context = context;
            LoggerHelper = logger;
        }

        public string Name => "ES256";

        private KMSSigningContext Context { get; }

        private Logger LoggerHelper { get; }

        /// <summary>
        /// Blocks on the async call; because SignUsingKMS catches exceptions from the KMS call, a
        /// KMS failure reaches this method as HasSucceeded false rather than through Result.
        /// </summary>
        public byte[] Sign(byte[] key, byte[] bytesToSign)
        {
            KMSSigningResult result = SignUsingKMS(bytesToSign).Result;
            if (!result.HasSucceeded)
            {
                var message = "An error occurred while signing the token.";
                LoggerHelper.LogError(message);
                throw new Exception(message);
            }

            return ECDSA_SHA256_SignatureToJWTSignatureTranscoder.Transcode(result.Signature);
        }

        public bool Verify(byte[] bytesToSign, byte[] signature)
        {
            //currently not verifying rather relying on KMS.

            const string message = "Token verification has not been implemented yet.";
            throw new UnsupportedOperationException(message);
        }

        private byte[] ComputeSha256Hash(byte[] bytesToSign)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(bytesToSign);
            }
        }

        /// <summary>
        /// Signature is set only when HasSucceeded is true.
        /// </summary>
        private class KMSSigningResult
        {
            public bool HasSucceeded { get; set; }

            public byte[] Signature { get; set; }
        }

        //very little amounts of bytes to sign will be passed in so using async makes no performance difference in this case, just allows us to kill the request if KMS doesn't respond in time without killing the thread.
        private async Task<KMSSigningResult> SignUsingKMS(byte[] bytesToSign)
        {
            var kms = Context.KeyManagementService;

            // KMS receives the 32-byte SHA-256 digest, not the raw bytes, which is why the request
            // sets MessageType.DIGEST.
            var memoryStream = new MemoryStream(ComputeSha256Hash(bytesToSign));
            var request = new SignRequest
                          {
                              Message = memoryStream,
                              KeyId = Context.KeyId,
                              SigningAlgorithm = SigningAlgorithm,
                              MessageType = MessageType.DIGEST
                          };
            try
            {
                // After 15 seconds the token cancels the call; the resulting cancellation
                // exception is caught below and reported as a failed result.
                var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(15));
                var cancellationToken = cancellationTokenSource.Token;
                // ConfigureAwait(false) lets the continuation run without the caller's
                // synchronization context, which Sign is blocking on.
                var result = await kms.SignAsync(request, cancellationToken)
                                      .ConfigureAwait(false);
                // A non-OK status is logged with the request ID, when one is present, and returned
                // as a failure without a signature.
                if (result.HttpStatusCode != System.Net.HttpStatusCode.OK)
                {
                    LoggerHelper.LogError($"Failed to sign using KMS. Status code: {result.HttpStatusCode} Request ID: {result.ResponseMetadata?.RequestId}");
                    return new KMSSigningResult
                           {
                               HasSucceeded = false,
                           };
                }

                // Signature is the DER-encoded ECDSA signature copied out of the response stream.
                var signingResult = new KMSSigningResult
                                    {
                                        HasSucceeded = true,
                                        Signature = result.Signature.ToArray(),
                                    };
                return signingResult;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogException(ex, "Failed to call KMS service");
                return new KMSSigningResult
                       {
                           HasSucceeded = false,
                       };
            }
        }
    }
}
