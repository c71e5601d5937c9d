/*
 * Error codes that reuse HTTP status numbers, plus 100 for a required value.
 */
namespace Dorlavex.Constants
{
    public enum ErrorCodes
    {
        VALUE_REQUIRED = 100,
        HTTP_BAD_REQUEST = 400,
        HTTP_UNSUPPORTED_MEDIA_TYPE = 415,
        HTTP_INTERNAL_SERVER_ERROR = 500
    }
}
