/*
 * Delete request whose RequestType is always DELETE; DesignVersion has no default.
 */
using System;

namespace Dorlavex.Jobs.NextGenETL.Api;

public record DeleteRequest(Guid OrganisationId, int DatabaseId, int DesignVersion, string BuildId) : IRequest
{
	public RequestType RequestType => RequestType.DELETE;
}
