/*
 * Mirrors the XMLHttpRequest readyState values, from 0 for unsent to 4 for done.
 */
namespace Dorlavex.Constants
{
    public enum XmlHttpRequestStatusCodes
    {
        UNSENT = 0,
        OPENED = 1,
        HEADERS_RECEIVED = 2,
        LOADING = 3,
        DONE = 4
    }
}
