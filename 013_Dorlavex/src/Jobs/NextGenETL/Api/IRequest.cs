/*
 * Read-only request identity: organisation GUID, database ID, design version, request type and
 * build ID string.
 */
using System;

namespace Dorlavex.Jobs.NextGenETL.Api
{
    public interface IRequest
    {
        Guid OrganisationId { get; }
        int DatabaseId { get; }
        int DesignVersion { get; }
        RequestType RequestType { get; }
        string BuildId { get; }
    }
}
