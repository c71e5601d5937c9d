/*
 * Immutable build request whose RequestType always reports BUILD; DesignVersion defaults to zero
 * when omitted.
 */
using System;

namespace Dorlavex.Jobs.NextGenETL.Api;

public record BuildRequest(
	Guid OrganisationId, int DatabaseId, string BuildId, IExtractionParameters ExtractionParameters,
	IngestionParameters IngestionParameters, int DesignVersion = 0
) : IRequest
{
	public RequestType RequestType => RequestType.BUILD;
}
