/*
 * Converts a DER-encoded ECDSA signature, as KMSSigningAlgorithm receives it from KMS, into the
 * fixed-width R followed by S byte layout that ES256 JWTs carry. The parser reads the sequence
 * header, locates both INTEGER values, drops their leading zero bytes, checks that the lengths
 * agree, and right-aligns each value in one half of the output.
 */
using System;

namespace Dorlavex.Authentication.Tokens.JWT
{
    //direct port from squareup/java-jwt but the bouncy castle dependancy is removed so only the needed transcoding logic for this use case remains, https://github.com/auth0/java-jwt/blob/25b271ffa69b44047e39c552c8aafb81ef22af4c/lib/src/main/java/com/auth0/jwt/jwts/Ecdsa.java#L156
    internal static class ECDSA_SHA256_SignatureToJWTSignatureTranscoder
    {
        /// <summary>
        /// Two 32-byte halves; rawLen never falls below half of this.
        /// </summary>
        const int OutputSignatureLength = 64;

        internal static byte[] Transcode(byte[] derSignature)
        {
            return TranscodeSignatureToConcat(derSignature, OutputSignatureLength);
        }

        private static byte[] TranscodeSignatureToConcat(byte[] derSignature, int outputLength)
        {
            // DER  | Constructed | Sequence | Length | R type | R length | R | S type | S length | S
            // idx  | 0           | 1        | 2      | 3      | 4        | ? | ? | ? + 1  | ? + 2    | ? + 2 + S length
            // 48   | val         | val      | ~*     | 2      | ~*       |   | 2 | ~*     |          |
            // ~*: Encoded with variable byte space

            if (derSignature.Length < 8 || derSignature[0] != 48)
            {
                throw new Exception("Invalid ECDSA signature format");
            }

            int offset;
            if (derSignature[1] > 0)
            {
                offset = 2;
            }
            else if (derSignature[1] == (byte)0x81)
            {
                offset = 3;
            }
            else
            {
                throw new Exception("Invalid ECDSA signature format");
            }

            byte rLength = derSignature[offset + 1];

            var i = (int)rLength;
            // Counts i down past R's leading zero bytes, so a 33-byte R starting with 0x00 leaves
            // i = 32.
            for (; i > 0 && derSignature[(offset + 2 + rLength) - i] == 0; i--)
            {
                //NOOP
            }

            byte sLength = derSignature[offset + 2 + rLength + 1];

            var j = (int)sLength;
            for (; j > 0 && derSignature[(offset + 2 + rLength + 2 + sLength) - j] == 0; j--)
            {
                //NOOP
            }

            // Each half is the wider of R and S, but at least 32 bytes; a 31-byte R is copied to
            // index 1, leaving one zero byte of padding.
            int rawLen = Math.Max(i, j);
            rawLen = Math.Max(rawLen, outputLength / 2);

            // The sequence length byte must equal both the number of bytes after it and the two
            // INTEGER headers plus their values, and both tags must be 2, the INTEGER tag.
            if ((derSignature[offset - 1] & 0xff) != derSignature.Length - offset
                || (derSignature[offset - 1] & 0xff) != 2 + rLength + 2 + sLength
                || derSignature[offset] != 2 || derSignature[offset + 2 + rLength] != 2)
            {
                throw new Exception("Invalid ECDSA signature format");
            }

            byte[] concatSignature = new byte[2 * rawLen];

            Array.Copy(derSignature, (offset + 2 + rLength) - i, concatSignature, rawLen - i, i);
            Array.Copy(derSignature, (offset + 2 + rLength + 2 + sLength) - j, concatSignature, (2 * rawLen) - j, j);

            return concatSignature;
        }
    }
}
