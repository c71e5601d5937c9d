/*
 * Request and parameter records for the NextGen ETL API. Status and stop requests carry the same
 * organisation, database, design version and build ID, and differ only in their fixed RequestType.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Jobs.NextGenETL.Models;

namespace Dorlavex.Jobs.NextGenETL.Api
{
    public record IngestionParameters(IngestionType IngestionType);
    
    public record StatusRequest(
        Guid OrganisationId,
        int DatabaseId,
        int DesignVersion,
        string BuildId) : IRequest
    {
        public RequestType RequestType => RequestType.STATUS;
    }

    public record StopRequest(
        Guid OrganisationId,
        int DatabaseId,
        int DesignVersion,
        string BuildId) : IRequest
    {
        public RequestType RequestType => RequestType.STOP;
    }

    public record UpdateFilter(
        string Dimension,
        List<object> Values
    );

    /// <summary>
    /// Describes an update over a Start to End range on one stream, narrowed by dimension filters.
    /// </summary>
    public record UpdateParameters(
        DateTime Start,
        DateTime End,
        string Stream,
        List<UpdateFilter> Filters
    );
}
