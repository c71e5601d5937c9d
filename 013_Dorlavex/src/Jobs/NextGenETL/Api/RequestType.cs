/*
 * Four kinds an IRequest can carry: build, status, stop and delete.
 */
namespace Dorlavex.Jobs.NextGenETL.Api
{
    public enum RequestType
    {
        BUILD,
        STATUS,
        STOP,
        DELETE
    }
}
