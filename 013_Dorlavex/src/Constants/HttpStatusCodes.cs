/*
 * Three HTTP status codes with their standard numeric values.
 */
namespace Dorlavex.Constants
{
    public enum HttpStatusCodes
    {
        OK = 200,
        BAD_REQUEST = 400,
        TOO_MANY_REQUESTS = 429
    }
}
