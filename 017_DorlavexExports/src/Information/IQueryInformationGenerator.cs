/*
 * Contract for producing the list of information points that describe a query.
 */
using System.Collections.Generic;

namespace Dorlavex.Exports.Information
{
    public interface IQueryInformationGenerator
    {
        List<QueryInformationPoint> Generate();
    }
}
